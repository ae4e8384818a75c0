/*
 * Encrypts a whole byte array in one call: EncryptTransformer builds a keyed transform, and the
 * shared Transform helper writes the data through a CryptoStream into memory. Decryptor uses the
 * same helper with a decrypting transform.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Root.Text
{
	/// <summary>
	/// 以指定的演算法加密位元組資料。
	/// </summary>
	public class Encryptor
	{
		private EncryptTransformer transformer;

		public Encryptor(EncryptionAlgorithm algId)
		{
			transformer = new EncryptTransformer(algId);
		}

		/// <summary>
		/// 初始化向量
		/// </summary>
		public byte[] IV
		{
			get { return transformer.IV; }
			set { transformer.IV = value; }
		}

		/// <summary>
		/// 以金鑰加密資料。
		/// </summary>
		/// <param name="bytesData">純文字資料</param>
		/// <param name="bytesKey">金鑰</param>
		public byte[] Encrypt(byte[] bytesData, byte[] bytesKey)
		{
			return Transform(transformer.GetCryptoServiceProvider(bytesKey), bytesData);
		}

		/// <summary>
		/// 將資料整批送過轉換並傳回結果。
		/// </summary>
		internal static byte[] Transform(ICryptoTransform transform, byte[] bytesData)
		{
			MemoryStream memStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write);

			cryptoStream.Write(bytesData, 0, bytesData.Length);
			// FlushFinalBlock makes the transform process the last, padded block; without it the
			// output would lack its final block.
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();

			// MemoryStream.ToArray still returns the data after closing the CryptoStream has
			// closed the MemoryStream beneath it.
			return memStream.ToArray();
		}
	}
}
