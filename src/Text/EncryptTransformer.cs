/*
 * Holds an algorithm choice and an IV, and on request creates that SymmetricAlgorithm with the
 * given key and the stored IV and returns its encryptor. DecryptTransformer calls the same static
 * CreateAlgorithm, so anything changed here applies to both directions.
 */
using System;
using System.Security.Cryptography;

namespace Root.Text
{
	/// <summary>
	/// 依指定的演算法、金鑰與初始化向量產生加密轉換。
	/// </summary>
	public class EncryptTransformer
	{
		private EncryptionAlgorithm algorithmID;
		private byte[] initVec;

		public EncryptTransformer(EncryptionAlgorithm algId)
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
		/// 傳回以指定金鑰加密的轉換。
		/// </summary>
		/// <param name="bytesKey">金鑰</param>
		public ICryptoTransform GetCryptoServiceProvider(byte[] bytesKey)
		{
			return CreateAlgorithm(algorithmID, bytesKey, initVec).CreateEncryptor();
		}

		/// <summary>
		/// 建立指定演算法的實體並設定金鑰與初始化向量；金鑰或向量長度不符時丟出 CryptographicException。
		/// </summary>
		internal static SymmetricAlgorithm CreateAlgorithm(EncryptionAlgorithm algorithm, byte[] bytesKey, byte[] bytesIV)
		{
			SymmetricAlgorithm provider;

			switch (algorithm)
			{
				case EncryptionAlgorithm.Des:
					provider = new DESCryptoServiceProvider();
					break;
				case EncryptionAlgorithm.Rc2:
					provider = new RC2CryptoServiceProvider();
					break;
				case EncryptionAlgorithm.Rijndael:
					provider = new RijndaelManaged();
					break;
				case EncryptionAlgorithm.TripleDes:
					provider = new TripleDESCryptoServiceProvider();
					break;
				default:
					// Any value outside the four cases, such as an integer cast to the enum, ends
					// here and no provider is made.
					throw new RootException("/EncryptTransformer/CreateAlgorithm", "不支援的演算法：" + algorithm.ToString());
			}

			// Mode is set here so that encryption and decryption, which both come through this
			// method, agree on CBC; padding stays at the provider default, PKCS7.
			provider.Mode = CipherMode.CBC;
			provider.Key = bytesKey;
			provider.IV = bytesIV;

			return provider;
		}
	}
}
