/*
 * Builds a decrypting ICryptoTransform for one fixed algorithm by calling
 * EncryptTransformer.CreateAlgorithm, so both directions share one setup of mode, key and IV; the
 * IV must be set first, as the provider's IV setter rejects null.
 */
using System;
using System.Security.Cryptography;

namespace Root.Text
{
	/// <summary>
	/// 依指定的演算法、金鑰與初始化向量產生解密轉換。
	/// </summary>
	public class DecryptTransformer
	{
		private EncryptionAlgorithm algorithmID;
		private byte[] initVec;

		public DecryptTransformer(EncryptionAlgorithm algId)
		{
			algorithmID = algId;
		}

		/// <summary>
		/// 初始化向量
		/// </summary>
		public byte[] IV
		{
			get { return initVec; }
			set { initVec = value; }
		}

		/// <summary>
		/// 傳回以指定金鑰解密的轉換。
		/// </summary>
		/// <param name="bytesKey">金鑰</param>
		public ICryptoTransform GetCryptoServiceProvider(byte[] bytesKey)
		{
			return EncryptTransformer.CreateAlgorithm(algorithmID, bytesKey, initVec).CreateDecryptor();
		}
	}
}
