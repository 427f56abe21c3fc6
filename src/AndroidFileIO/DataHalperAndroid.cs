using System.IO;
using Microsoft.Xna.Framework;
namespace AndroidFileIO
{
	/// <summary>
	/// Reads the files packaged with the game.
	/// </summary>
	public static class DataHalperAndroid
	{
		public static AndroidGameActivity Activity;

		/// <summary>
		/// Reads a whole packaged file, e.g. "Content/Cars/Subaru.rgm". A missing file throws.
		/// </summary>
		public static byte[] ReadFile(string _Path)
		{
			using (Stream s = TitleContainer.OpenStream(_Path))
			{
				MemoryStream m = new MemoryStream();
				s.CopyTo(m);
				return m.ToArray();
			}
		}
	}
}
