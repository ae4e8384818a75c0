using System;
using System.Security.Cryptography;

namespace Root.Text
{
	/// <summary>
	/// 使用電腦金鑰 (ProtectedData, LocalMachine 範圍) 保護與解除保護資料。
	/// </summary>
	public class DataProtector
	{
		public enum Store { USE_MACHINE_STORE = 1 };

		public DataProtector(Store tempStore)
		{
		}

		/// <summary>
		/// 以電腦金鑰保護資料。
		/// </summary>
		/// <param name="plainText">純文字資料</param>
		/// <param name="optionalEntropy">額外的亂數資料，可為 null</param>
		public byte[] Encrypt(byte[] plainText, byte[] optionalEntropy)
		{
			return ProtectedData.Protect(plainText, optionalEntropy, DataProtectionScope.LocalMachine);
		}

		/// <summary>
		/// 以電腦金鑰解除保護資料。
		/// </summary>
		/// <param name="cipherText">密碼資料</param>
		/// <param name="optionalEntropy">保護時所用的額外亂數資料，可為 null</param>
		public byte[] Decrypt(byte[] cipherText, byte[] optionalEntropy)
		{
			return ProtectedData.Unprotect(cipherText, optionalEntropy, DataProtectionScope.LocalMachine);
		}
	}
}
