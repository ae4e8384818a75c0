using System;

namespace Root.Text
{
	/// <summary>
	/// 以指定的演算法解密位元組資料。
	/// </summary>
	public class Decryptor
	{
		private DecryptTransformer transformer;

		public Decryptor(EncryptionAlgorithm algId)
		{
			transformer = new DecryptTransformer(algId);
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
		/// 以金鑰解密資料。
		/// </summary>
		/// <param name="bytesData">密碼資料</param>
		/// <param name="bytesKey">金鑰</param>
		public byte[] Decrypt(byte[] bytesData, byte[] bytesKey)
		{
			return Encryptor.Transform(transformer.GetCryptoServiceProvider(bytesKey), bytesData);
		}
	}
}
