/*
 * Byte-level helpers for serialization: gzip compression of whole or partial arrays, writing
 * integers and copying slices, marshaling structs to and from bytes, a length-prefixed format that
 * packs a list of arrays into one, and byte transposition of struct arrays. StructArrayToByteArray
 * and ByteArrayToStructArray combine marshaling with the length-prefixed format, so bytes written
 * by one are read back by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
namespace Data_Helper
{
	/// <summary>
	/// Класс методов для работы с данными.
	/// </summary>
	public static class DataHalper
	{
		/// <summary>
		/// Упаковывает массив структур _Data, размера _Period по байтам.
		/// </summary>
		public static byte[] PackStruckArray(byte[] _Data, int _Period)
		{
			// Transposes the array: byte l of record a/_Period goes to a/_Period + count*l, where
			// count is the number of records. With 6 bytes and _Period 2, bytes 0,1,2,3,4,5 land
			// at 0,3,1,4,2,5, which groups all first bytes before all second bytes.
			byte[] r = new byte[_Data.Length];
			for (int a = 0; a < r.Length; a += _Period)
			{
				for (int l = 0; l < _Period; l++)
				{
					r[a / _Period + (_Data.Length / (_Period)) * l] = _Data[a + l];
				}
			}
			return r;
		}

		/// <summary>
		/// Inverse of PackStruckArray with the same _Period: reads each record's bytes back from
		/// their spread positions.
		/// </summary>
		public static byte[] UnPackStruckArray(byte[] _Data, int _Period)
		{
			byte[] r = new byte[_Data.Length];
			for (int a = 0; a < r.Length; a += _Period)
			{
				for (int l = 0; l < _Period; l++)
				{
					r[a + l] = _Data[a / _Period + (_Data.Length / (_Period)) * l];
				}
			}
			return r;
		}

		public static byte[] DecompressFileToArray(string _File)
		{ 
        	byte[] b;
        	if (!File.Exists(_File))
        		return null;
        	b = File.ReadAllBytes(_File);
        	MemoryStream s = new MemoryStream(b);
        	GZipStream gzipStream = new GZipStream(s, CompressionMode.Decompress);

        	// The decompressed bytes go to a new stream, which must be rewound before it is read
        	// out in full.
        	s = new MemoryStream();
        	gzipStream.CopyTo(s);
			gzipStream.Close();

        	s.Seek(0, SeekOrigin.Begin);

        	b = new byte[s.Length];
        	s.Read(b, 0, b.Length);

        	return b;
		}

		public static byte[] DecompressArrayToArray(byte[] _B)
		{
			MemoryStream s = new MemoryStream(_B);
			GZipStream gzipStream = new GZipStream(s, CompressionMode.Decompress);

			s = new MemoryStream();
			gzipStream.CopyTo(s);
			gzipStream.Close();
			gzipStream.Dispose();

			s.Seek(0, SeekOrigin.Begin);

			byte[] b2 = new byte[s.Length];
			s.Read(b2, 0, b2.Length);
			s.Close();
			s.Dispose();

			return b2;
		}

		public static byte[] DecompressArrayToArray(byte[] _B, int _Start)
		{
			MemoryStream s = new MemoryStream(_B, _Start, _B.Length - _Start);
			GZipStream gzipStream = new GZipStream(s, CompressionMode.Decompress);

			s = new MemoryStream();
			gzipStream.CopyTo(s);
			gzipStream.Close();

			s.Seek(0, SeekOrigin.Begin);

			byte[] b2 = new byte[s.Length];
			s.Read(b2, 0, b2.Length);

			return b2;
		}

		public static void DecompressArrayToArray(byte[] _B, int _Start, byte[] _Out)
		{
			MemoryStream s = new MemoryStream(_B, _Start, _B.Length - _Start);
			GZipStream gzipStream = new GZipStream(s, CompressionMode.Decompress);

			s = new MemoryStream();
			gzipStream.CopyTo(s);
			gzipStream.Close();

			s.Seek(0, SeekOrigin.Begin);

			// Copies at most _Out.Length bytes; extra decompressed data is dropped, and a shorter
			// result leaves the rest of _Out unchanged.
			s.Read(_Out, 0, _Out.Length);
		}

		public static void DecompressArrayToArray(byte[] _B, int _Start, int _Count, byte[] _Out)
		{
			// Unlike the overload above, only _Count bytes from _Start are treated as gzip input.
			MemoryStream s = new MemoryStream(_B, _Start, _Count);
			GZipStream gzipStream = new GZipStream(s, CompressionMode.Decompress);

			s = new MemoryStream();
			gzipStream.CopyTo(s);
			gzipStream.Close();

			s.Seek(0, SeekOrigin.Begin);

			s.Read(_Out, 0, _Out.Length);
		}

		public static byte[] CompressArrayToArray(byte[] _B)
		{
			MemoryStream s = new MemoryStream();
			// leaveOpen is true, so Close can flush the gzip trailer into s while s stays readable
			// for the copy below.
			GZipStream gzipStream = new GZipStream(s, CompressionMode.Compress, true);
			gzipStream.Write(_B, 0, _B.Length);
			gzipStream.Close();

			s.Seek(0, SeekOrigin.Begin);

			byte[] b2 = new byte[s.Length];
			s.Read(b2, 0, b2.Length);

			return b2;
		}

		public static void IntToByteArray(byte[] _B, int _I, int _Start)
		{
			byte[] t;
			// BitConverter uses the machine's byte order, and ListArrayFromArray reads the value
			// back with the same convention.
			t = System.BitConverter.GetBytes(_I);
			for (int i = 0; i < 4; i++)
			{
				_B[_Start + i] = t[i];
			}
		}

		public static void LongToByteArray(byte[] _B, long _I, int _Start)
		{
			byte[] t = System.BitConverter.GetBytes(_I);
			for (int i = 0; i < 8; i++)
			{
				_B[_Start + i] = t[i];
			}
		}

		public static int Period(int _I, int _Period)
		{
			if (_Period == 0)
				return 0;
			// The C# remainder keeps the sign of _I, so negatives are shifted up: Period(-1, 5)
			// gives 4 rather than -1.
			int r = _I % _Period;
			if (r < 0)
				r = _Period + r;
			return r;
		}

		public static int Floor(int _I, int _Period)
		{
			// Division rounds toward minus infinity: Floor(-1, 4) is 0/4 - 1 = -1 and Floor(-5, 4)
			// is -4/4 - 1 = -2, where plain division would give 0 and -1.
			if (_I >= 0)
				_I = _I / _Period;
			else _I = (_I + 1) / _Period - 1;
			return _I;
		}

		/// <summary>
		/// Преобразует структуру в массив.
		/// </summary>
		public static byte[] StructToArray(object _Struct)
		{ 
			// Size is the marshaled layout of the object's type; the struct is copied through
			// temporary unmanaged memory, which is freed before returning.
			int len = Marshal.SizeOf (_Struct);
			byte[] arrRet = new byte[len];
			
			IntPtr ptr = Marshal.AllocHGlobal (len);
			Marshal.StructureToPtr(_Struct, ptr, false);
			Marshal.Copy (ptr, arrRet, 0, len);
			
			Marshal.FreeHGlobal (ptr);
			return arrRet;
		}

        public static object ArrayToStruct(byte[] _Data, Type _Type)
		{
			return ArrayToStruct(_Data, 0, _Data.Length, _Type);
		}

		public static object ArrayToStruct(byte[] _Data, int _Start, int _Count, Type _Type)
		{
			object structure = new object();
			
			// Copies _Count bytes from _Start into unmanaged memory and builds a boxed instance of
			// _Type from them.
			IntPtr ptr = Marshal.AllocHGlobal(_Count);
			
			Marshal.Copy(_Data, _Start, ptr, _Count);
			
			structure = Marshal.PtrToStructure(ptr, _Type);
			
			Marshal.FreeHGlobal(ptr);
			
			return structure;
		}

		/// <summary>
		/// Заполняет массив из листа массива, так, что 4 байта содержат длину массива, 
		/// а остальные содержат сам массив.
		/// </summary>
		/// <returns>The from list array.</returns>
		/// <param name="_List">List.</param>
		public static byte[] ArrayFromListArray(List<byte[]> _List)
		{
			int l = 0;

			for (int i = 0; i < _List.Count; i++)
			{
				// Each entry costs a 4-byte length plus its bytes, so l is 0 only for an empty
				// list; entries of 3 and 0 bytes make 11 bytes.
				l += 4;
				l += _List[i].Length;
			}
			if (l == 0)
				return new byte[0];

			byte[] r = new byte[l];
			l = 0;

			for (int i = 0;i < _List.Count;i++)
			{
				IntToByteArray(r, _List[i].Length, l);
				l += 4;
				Buffer.BlockCopy(_List[i], 0, r, l, _List[i].Length);
				l += _List[i].Length;
			}
			return r;
		}

		public static List<byte[]> ListArrayFromArray(byte[] _Data)
		{
			var r = new List<byte[]>();
			int i = 0;

			// Reads a 4-byte length, then that many bytes, until the input ends; this is the
			// layout ArrayFromListArray writes.
			while (i < _Data.Length)
			{
				int l = BitConverter.ToInt32(_Data, i);
				i += 4;
				r.Add(GetArrayFromArray(_Data, i, l));
				i += l;
			}
			return r;
		}

        public static byte[] StructArrayToByteArray<T>(T[] _Array)
		{
			List<byte[]> l = new List<byte[]>();
			for (int i = 0; i < _Array.Length; i++)
				l.Add(StructToArray(_Array[i]));

			return ArrayFromListArray(l);
		}

		public static T[] ByteArrayToStructArray<T>(byte[] _Data)
		{
			List<byte[]> l = ListArrayFromArray(_Data);
			T[] r = new T[l.Count];

			Type t = typeof(T);

			for (int i = 0; i < l.Count; i++)
				r[i] = (T)ArrayToStruct(l[i], t);

			return r;
		}

		/// <summary>
		/// Копирует один массив в другой, начиная с start.
		/// </summary>
		public static void CopyArrayToArray(byte[] _Data, byte[] _To, int _Start)
		{
			Buffer.BlockCopy(_Data, 0, _To, _Start, _Data.Length);
		}

		/// <summary>
		/// Создает один массив, из элементов другого от start до start + count
		/// </summary>
		public static byte[] GetArrayFromArray(byte[] _B, int _Start, int _Count)
		{
			byte[] res = new byte[_Count];
			for (int i = 0; i < _Count; i++)
				res[i] = _B[_Start + i];
			return res;
		}

		/// <summary>
		/// Преобразует строку в массив байтов.
		/// </summary>
		public static byte[] StringToBytes(string str)
		{
			// Copies raw UTF-16 code units, two bytes per char in memory order; BytesToString
			// reverses the conversion.
			byte[] bytes = new byte[str.Length * 2];
			Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>
		/// Преобразует массив байтов в строку.
		/// </summary>
		public static string BytesToString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length / sizeof(char)];
			Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}

		public static string BytesToString(byte[] bytes, int _Start, int _Count)
		{
			char[] chars = new char[_Count / sizeof(char)];
			Buffer.BlockCopy(bytes, _Start, chars, 0, _Count);
			return new string(chars);
		}
	}
}
