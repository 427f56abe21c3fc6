/*
 * Symmetric encryption with Rijndael, using a 16-byte key derived from the password by
 * PasswordDeriveBytes; the string overloads add UTF-8 and Base64, so only output of the matching
 * Encrypt with the same password round-trips.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
namespace Data_Helper
{
    public class Crypt
	{
		public static byte[] Encrypt(byte[] data, string password)
		{
			SymmetricAlgorithm algorithm = Rijndael.Create();
			ICryptoTransform transform = algorithm.CreateEncryptor(
				new PasswordDeriveBytes(password, null).GetBytes(16),
				new byte[16]);

			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
            cryptoStream.Write(data, 0, data.Length);

			// Writes the final padded block; without it ToArray would miss the last bytes.
			cryptoStream.FlushFinalBlock();
			return memoryStream.ToArray();
		}

		public static string Encrypt(string data, string password)
		{
			// Base64 keeps the ciphertext printable as a string.
			return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(data), password));
		}

		public static byte[] Decrypt(byte[] data, string password)
		{
			CryptoStream cryptoStream = InternalDecrypt(data, password);

			MemoryStream memoryStream = new MemoryStream();
			cryptoStream.CopyTo(memoryStream);
			return memoryStream.ToArray();
		}

		public static string Decrypt(string data, string password)
		{
			CryptoStream cryptoStream = InternalDecrypt(Convert.FromBase64String(data), password);

			StreamReader reader = new StreamReader(cryptoStream);
			return reader.ReadToEnd();
		}

		/// <summary>
		/// Returns a stream that decrypts as it is read; the Decrypt overloads drain it into bytes
		/// or text.
		/// </summary>
		private static CryptoStream InternalDecrypt(byte[] data, string password)
		{
			SymmetricAlgorithm algorithm = Rijndael.Create();
			ICryptoTransform transform = algorithm.CreateDecryptor(
				new PasswordDeriveBytes(password, null).GetBytes(16),
				new byte[16]);

			MemoryStream memoryStream = new MemoryStream(data);
			return new CryptoStream(memoryStream, transform, CryptoStreamMode.Read);
		}
    }
}
