using System.IO;
using System.IO.Compression;
namespace AndroidFileIO
{
	/// <summary>
	/// Класс, чтобы работать с файлами.
	/// </summary>
	public static class Path
	{
		/// <summary>
		/// Связывает строки пути в одну строки пути.
		/// </summary>
		public static string Combine(string _p1, string _p2)
		{
            // Delegates to System.IO.Path.Combine; a rooted _p2 replaces _p1 entirely.
            return System.IO.Path.Combine(_p1, _p2);
		}
	}
}
