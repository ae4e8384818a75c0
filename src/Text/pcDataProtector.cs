/*
 * Turns text and files into ciphertext and back, and hashes strings. The machine-store methods
 * pass Encoding.Default bytes to a DataProtector and return the result as Base64. The algorithm
 * methods turn the key and IV strings into ASCII bytes, set the IV on an Encryptor or Decryptor
 * and pass the key to Encrypt or Decrypt. The file methods stream 4096-byte chunks through a
 * CryptoStream built from a transformer. Overloads taking bURLSpecialCharReplace run the Base64
 * text through SpecialCharExchange after encrypting and before decrypting, so both sides must use
 * the same flag; failures are rethrown as RootException with a path naming the method.
 */
using System;
using System.Security.Cryptography;

namespace Root.Text
{
	/// <summary>
	/// The chosen value is handed to Encryptor, Decryptor and the transformers, so text or a file
	/// must be decrypted with the same value it was encrypted with.
	/// </summary>
	public enum EncryptionAlgorithm { Des=1, Rc2=2, Rijndael=4, TripleDes=8 };

	public class pcDataProtector
	{
		/// <summary>
		/// The class has no fields, so one instance can serve any mix of calls in any order.
		/// </summary>
		public pcDataProtector()
		{
		}
		
		/// <summary>
		/// 將特殊字元另行定義，以避免編碼時發生錯誤
		/// </summary>
		/// <param name="sSourceText"></param>
		/// <param name="bIsToReplaceCode"></param>
		private string SpecialCharExchange(string sSourceText, bool bIsToReplaceCode)
		{
			string sTarget = sSourceText;
			
			// With bIsToReplaceCode true, each of + space : / \ # becomes its own ten-character
			// token; with false the tokens are mapped back. Of the Base64 alphabet only + and /
			// are among these, and the = padding is kept. For example ab+/cd== becomes
			// abZendedex01Zendedex04cd==, and the false direction turns that back into ab+/cd==.
			if (bIsToReplaceCode) 
			{
				sTarget = sTarget.Replace("+", "Zendedex01");
				sTarget = sTarget.Replace(" ", "Zendedex02");
				sTarget = sTarget.Replace(":", "Zendedex03");
				sTarget = sTarget.Replace("/", "Zendedex04");
				sTarget = sTarget.Replace("\\", "Zendedex05");
				sTarget = sTarget.Replace("#", "Zendedex06");
			}
			else
			{
				sTarget = sTarget.Replace("Zendedex01", "+");
				sTarget = sTarget.Replace("Zendedex02", " ");
				sTarget = sTarget.Replace("Zendedex03", ":");
				sTarget = sTarget.Replace("Zendedex04", "/");
				sTarget = sTarget.Replace("Zendedex05", "\\");
				sTarget = sTarget.Replace("Zendedex06", "#");
			}

			return sTarget;
		}

		/// <summary>
		/// 使用電腦金鑰加密純文字內容。
		/// </summary>
		/// <param name="sPlainText">純文字內容</param>
		public string EncryptTextByMachine(string sPlainText)
		{
			// Each call builds a fresh DataProtector for the machine store; the
			// DecryptTextByMachine overloads construct theirs with the same store argument.
			DataProtector cp = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);

			try 
			{				
				// Encoding.Default turns the text into bytes and the decrypt side turns bytes back
				// with the same encoding, so non-ASCII text survives the round trip only when both
				// sides run with the same default encoding.
				byte[] originalData = System.Text.Encoding.Default.GetBytes(sPlainText);
				byte[] encData = cp.Encrypt(originalData, null);

				// Base64 keeps the binary result printable; this overload leaves any + and /
				// characters in it.
				return Convert.ToBase64String(encData);
			}
			catch (Exception exp)
			{
				// Only the message text of the caught exception is carried into the RootException;
				// the exception object itself is not passed on.
				throw new RootException("/pcDataProtector/EncryptTextByMachine", exp.Message);
			}		
		}

		/// <summary>
		/// 使用電腦金鑰加密純文字內容。
		/// </summary>
		/// <param name="sPlainText">純文字內容</param>
		/// <param name="bURLSpecialCharReplace">是否要替換 URL 特殊字元</param>
		public string EncryptTextByMachine(string sPlainText, bool bURLSpecialCharReplace)
		{
			string str = "";

			DataProtector cp = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);

			try 
			{				
				byte[] originalData = System.Text.Encoding.Default.GetBytes(sPlainText);
				byte[] encData = cp.Encrypt(originalData, null);
				str = Convert.ToBase64String(encData);

				// The swap runs on the finished Base64 text, so the matching DecryptTextByMachine
				// call must pass true to undo it before FromBase64String.
				if (bURLSpecialCharReplace)
				{
					str = SpecialCharExchange(str, true);
				}

				return str;
			}
			catch (Exception exp)
			{
				throw new RootException("/pcDataProtector/EncryptTextByMachine", exp.Message);
			}			
		}

		/// <summary>
		/// 使用電腦金鑰解密密碼文字內容。
		/// </summary>
		/// <param name="sCipherText">密碼文字內容</param>
		public string DecryptTextByMachine(string sCipherText)
		{
			DataProtector cp = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);
			
			try
			{
				// This overload does no token mapping, so text made with URL replacement must go
				// through the two-argument overload with true; here the token letters would be
				// read as ordinary Base64 characters.
				byte[] encData = Convert.FromBase64String(sCipherText);
				return System.Text.Encoding.Default.GetString(cp.Decrypt(encData, null));
			}			
			catch (Exception exp)
			{
				throw new RootException("/pcDataProtector/DecryptTextByMachine", exp.Message);
			}			
		}

		/// <summary>
		/// 使用電腦金鑰解密密碼文字內容。
		/// </summary>
		/// <param name="sCipherText">密碼文字內容</param>
		/// <param name="bURLSpecialCharReplace">是否要替換 URL 特殊字元</param>
		public string DecryptTextByMachine(string sCipherText, bool bURLSpecialCharReplace)
		{
			DataProtector cp = new DataProtector(DataProtector.Store.USE_MACHINE_STORE);
			
			try
			{
				// Tokens are mapped back before Base64 decoding, undoing the step that ran last on
				// the encrypt side.
				if (bURLSpecialCharReplace)
				{
					sCipherText = SpecialCharExchange(sCipherText, false);
				}

				byte[] encData = Convert.FromBase64String(sCipherText);
				return System.Text.Encoding.Default.GetString(cp.Decrypt(encData, null));
			}			
			catch (Exception exp)
			{
				throw new RootException("/pcDataProtector/DecryptTextByMachine", exp.Message);
			}			
		}

		/// <summary>
		/// 對純文字使用指定的加密方法與演算法進行加密。
		/// </summary>
		/// <param name="sPlainText">純文字</param>
		/// <param name="algorithm">加密方式</param>
		/// <param name="sKey">金鑰</param>
		/// <param name="sIV">初始化向量</param>
		public string EncryptText(string sPlainText, EncryptionAlgorithm algorithm, string sKey, string sIV)
		{
			byte[] vecIV = null;
			byte[] encData = null;
			byte[] byteKey = null;
			
			try
			{
				// DecryptText builds its Decryptor from the same kind of value, so the same
				// EncryptionAlgorithm must be passed there.
				Encryptor encryptor = new Encryptor(algorithm);
				byte[] originalData = System.Text.Encoding.Default.GetBytes(sPlainText);

				// Every branch turns key and IV into ASCII bytes, one byte per character, with any
				// non-ASCII character becoming a question mark byte; an eight-character sKey such
				// as 12345678 gives an 8-byte key. Whether that length suits the chosen cipher is
				// not checked here.
				if (EncryptionAlgorithm.TripleDes == algorithm || EncryptionAlgorithm.Rijndael == algorithm)
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);

					if (EncryptionAlgorithm.Rijndael == algorithm)
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
					else
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
				}
				else
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);
					vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
				}

				// The IV is assigned before Encrypt is called; the DecryptText overloads take sKey
				// and sIV through the same ASCII conversion and set the Decryptor's IV the same
				// way.
				encryptor.IV = vecIV;
				encData = encryptor.Encrypt(originalData, byteKey);

				// Writes the Base64 ciphertext and the IV to standard output on every call.
				System.Console.WriteLine("          密碼文字：" + Convert.ToBase64String(encData));
				System.Console.WriteLine("初始化向量：" + Convert.ToBase64String(vecIV));

				return Convert.ToBase64String(encData);
			}
			catch (RootException exp1)
			{
				// The RootException clause comes first so a RootException thrown inside keeps its
				// Source appended to the path; any other exception gets the bare path. Both put a
				// fixed note in front of the message.
				throw new RootException("/pcDataProtector/EncryptText/" + exp1.Source, "加密時發生例外狀況。\n" + exp1.Message);
			}
			catch (Exception exp2)
			{
				throw new RootException("/pcDataProtector/EncryptText/", "加密時發生例外狀況。\n" + exp2.Message);
			}	
		}

		/// <summary>
		/// 對純文字使用指定的加密方法與演算法進行加密。
		/// </summary>
		/// <param name="sPlainText">純文字</param>
		/// <param name="algorithm">加密方式</param>
		/// <param name="sKey">金鑰</param>
		/// <param name="sIV">初始化向量</param>
		/// <param name="bURLSpecialCharReplace">是否要替換 URL 特殊字元</param>
		public string EncryptText(string sPlainText, EncryptionAlgorithm algorithm, string sKey, string sIV, bool bURLSpecialCharReplace)
		{
			byte[] vecIV = null;
			byte[] encData = null;
			byte[] byteKey = null;
			
			try
			{
				Encryptor encryptor = new Encryptor(algorithm);
				byte[] originalData = System.Text.Encoding.Default.GetBytes(sPlainText);

				if (EncryptionAlgorithm.TripleDes == algorithm || EncryptionAlgorithm.Rijndael == algorithm)
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);

					if (EncryptionAlgorithm.Rijndael == algorithm)
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
					else
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
				}
				else
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);
					vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
				}

				encryptor.IV = vecIV;
				encData = encryptor.Encrypt(originalData, byteKey);

				System.Console.WriteLine("          密碼文字：" + Convert.ToBase64String(encData));
				System.Console.WriteLine("初始化向量：" + Convert.ToBase64String(vecIV));

				// The swap comes after the console output, which therefore shows the Base64 text
				// before the swap.
				string str = Convert.ToBase64String(encData);
				
				if (bURLSpecialCharReplace)
				{
					str = SpecialCharExchange(str, true);
				}
				
				return str;
			}
			catch (RootException exp1)
			{
				throw new RootException("/pcDataProtector/EncryptText/" + exp1.Source, "加密時發生例外狀況。\n" + exp1.Message);
			}
			catch (Exception exp2)
			{
				throw new RootException("/pcDataProtector/EncryptText/", "加密時發生例外狀況。\n" + exp2.Message);
			}	
		}

		/// <summary>
		/// 對密碼文字使用指定的解密方法與演算法進行解密。
		/// </summary>
		/// <param name="sCipherText">密碼文字</param>
		/// <param name="algorithm">加密方式</param>
		/// <param name="sKey">金鑰</param>
		/// <param name="sIV">初始化向量</param>
		public string DecryptText(string sCipherText, EncryptionAlgorithm algorithm, string sKey, string sIV)
		{
			byte[] vecIV = null;
			byte[] decryptedText = null;
			byte[] byteKey = null;

			try
			{
				Decryptor decryptor = new Decryptor(algorithm);
				byte[] encData = Convert.FromBase64String(sCipherText);

				if (EncryptionAlgorithm.TripleDes == algorithm || EncryptionAlgorithm.Rijndael == algorithm)
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);

					if (EncryptionAlgorithm.Rijndael == algorithm)
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
					else
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
				}
				else
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);
					vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
				}

				decryptor.IV = vecIV;
				// Decrypted bytes go back to text through Encoding.Default, as EncryptText used on
				// the way in.
				decryptedText = decryptor.Decrypt(encData, byteKey);

				return System.Text.Encoding.Default.GetString(decryptedText);
			}
			catch (RootException exp1)
			{
				throw new RootException("/pcDataProtector/DecryptText/" + exp1.Source, "解密時發生例外狀況。\n" + exp1.Message);
			}
			catch (Exception exp2)
			{
				throw new RootException("/pcDataProtector/DecryptText/", "解密時發生例外狀況。\n" + exp2.Message);
			}	
		}

		/// <summary>
		/// 對密碼文字使用指定的解密方法與演算法進行解密。
		/// </summary>
		/// <param name="sCipherText">密碼文字</param>
		/// <param name="algorithm">加密方式</param>
		/// <param name="sKey">金鑰</param>
		/// <param name="sIV">初始化向量</param>
		/// <param name="bURLSpecialCharReplace">是否要替換 URL 特殊字元</param>
		public string DecryptText(string sCipherText, EncryptionAlgorithm algorithm, string sKey, string sIV, bool bURLSpecialCharReplace)
		{
			byte[] vecIV = null;
			byte[] decryptedText = null;
			byte[] byteKey = null;

			// This swap sits outside the try, so an exception from it, such as one caused by a
			// null sCipherText, reaches the caller without the RootException wrapping.
			if (bURLSpecialCharReplace)
			{
				sCipherText = SpecialCharExchange(sCipherText, false);
			}

			try
			{
				Decryptor decryptor = new Decryptor(algorithm);
				byte[] encData = Convert.FromBase64String(sCipherText);

				if (EncryptionAlgorithm.TripleDes == algorithm || EncryptionAlgorithm.Rijndael == algorithm)
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);

					if (EncryptionAlgorithm.Rijndael == algorithm)
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
					else
					{
						vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
					}
				}
				else
				{
					byteKey = System.Text.Encoding.ASCII.GetBytes(sKey);
					vecIV = System.Text.Encoding.ASCII.GetBytes(sIV);
				}

				decryptor.IV = vecIV;
				decryptedText = decryptor.Decrypt(encData, byteKey);

				return System.Text.Encoding.Default.GetString(decryptedText);
			}
			catch (RootException exp1)
			{
				throw new RootException("/pcDataProtector/DecryptText/" + exp1.Source, "解密時發生例外狀況。\n" + exp1.Message);
			}
			catch (Exception exp2)
			{
				throw new RootException("/pcDataProtector/DecryptText/", "解密時發生例外狀況。\n" + exp2.Message);
			}	
		}

		/// <summary>
		/// 以指定的演算法與金鑰加密檔案。
		/// </summary>
		/// <param name="sSourceFilePath">來源檔檔案</param>
		/// <param name="sDestinationFilePath">目的檔檔案</param>
		/// <param name="algorithm">演算法</param>
		/// <param name="sKey">金鑰</param>
		/// <param name="sIV">初始化向量</param>
		public void EncryptByFile(string sSourceFilePath, string sDestinationFilePath, EncryptionAlgorithm algorithm, string sKey, string sIV)
		{
			try
			{
				// GetKeyByteArray does the same ASCII conversion the text methods use, one byte
				// per character.
				byte[] byteKey = GetKeyByteArray(sKey);
				byte[] byteIV = GetKeyByteArray(sIV);

				// The bool result is discarded; a failure surfaces only as an exception.
				EncryptOrDecryptFile(sSourceFilePath, sDestinationFilePath, algorithm,byteKey, byteIV, CryptoAction.actionEncrypt);
			}
			catch (RootException exp1)
			{
				throw new RootException("/pcDataProtector/EncryptByFile/" + exp1.Source, exp1.Message);
			}
			catch (Exception exp2)
			{
				throw new RootException("/pcDataProtector/EncryptByFile/", exp2.Message);
			}	
		}

		/// <summary>
		/// 以指定的演算法與金鑰解密檔案。
		/// </summary>
		/// <param name="sSourceFilePath">來源檔檔案</param>
		/// <param name="sDestinationFilePath">目的檔檔案</param>
		/// <param name="algorithm">演算法</param>
		/// <param name="sKey">金鑰</param>
		/// <param name="sIV">初始化向量</param>
		public void DecryptByFile(string sSourceFilePath, string sDestinationFilePath, EncryptionAlgorithm algorithm, string sKey, string sIV)
		{
			try
			{
				byte[] byteKey = GetKeyByteArray(sKey);
				byte[] byteIV = GetKeyByteArray(sIV);

				// Decryption also runs as bytes are written through the CryptoStream; only the
				// transformer and the action differ from EncryptByFile.
				EncryptOrDecryptFile(sSourceFilePath, sDestinationFilePath, algorithm,byteKey, byteIV, CryptoAction.actionDecrypt);
			}
			catch (RootException exp1)
			{
				throw new RootException("/pcDataProtector/DecryptByFile/" + exp1.Source, exp1.Message);
			}
			catch (Exception exp2)
			{
				throw new RootException("/pcDataProtector/DecryptByFile/", exp2.Message);
			}	
		}

		/// <summary>
		/// 取得 KEY 的 byte[]
		/// </summary>
		/// <param name="sPassword"></param>
		/// <returns></returns>
		private byte[] GetKeyByteArray(string sPassword)
		{
			// One byte per character, with non-ASCII characters becoming question mark bytes; a
			// null string throws ArgumentNullException, which the callers wrap.
			return System.Text.Encoding.ASCII.GetBytes(sPassword);
		}

		/// <summary>
		/// Encrypts or decrypts a file from its path and stores the result in a new file
		/// path. 
		/// </summary>
		/// <param name="sInputFile">
		/// The full path and name of the file to be processed.
		/// </param>
		/// <param name="sOutputFile">
		/// The full path and name to store the resulting file.
		/// </param>
		/// <param name="bytesKey">
		/// The key used to process the file.</param>
		private bool EncryptOrDecryptFile(string sInputFile, string sOutputFile, EncryptionAlgorithm algorithm, byte[] bytesKey, byte[] byteIV, CryptoAction Direction)
		{
			System.IO.FileStream fin = null;
			System.IO.FileStream fout = null;
			try
			{
				// The input is opened read-only and must already exist, because FileMode.Open
				// throws otherwise.
				fin = new System.IO.FileStream(sInputFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				// OpenOrCreate keeps an existing file's bytes, so SetLength(0) is needed to drop
				// them; without it, a result shorter than the old file would leave its old bytes
				// at the end.
				fout = new System.IO.FileStream(sOutputFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				fout.SetLength(0);

				// totlen is fixed when the file is opened, and rdlen counts bytes read against it.
				// A 10000-byte file takes reads of 4096, 4096 and 1808 bytes.
				byte[] bin = new byte[4096];
				long rdlen = 0; // This is the total number of bytes read.
				long totlen = fin.Length; // Total length of the file.
				int len; // This is the number of bytes to be written at a time.

				CryptoStream encStream = null;

				ICryptoTransform cryptoTransform = null;
				
				// Both directions wrap fout in Write mode and differ only in the transformer.
				// CryptoAction is private and both shown callers pass one of its two values, so
				// encStream is set before the loop.
				switch (Direction)
				{
					case CryptoAction.actionEncrypt:
						EncryptTransformer encryptTransformer = new EncryptTransformer(algorithm);
						encryptTransformer.IV = byteIV;
						cryptoTransform = encryptTransformer.GetCryptoServiceProvider(bytesKey);
						encStream = new CryptoStream(fout, cryptoTransform, CryptoStreamMode.Write);
						break;
					case CryptoAction.actionDecrypt:
						DecryptTransformer decryptTransformer = new DecryptTransformer(algorithm);
						decryptTransformer.IV = byteIV;
						cryptoTransform = decryptTransformer.GetCryptoServiceProvider(bytesKey);
						encStream = new CryptoStream(fout, cryptoTransform, CryptoStreamMode.Write);
						break;
				}

				while (rdlen < totlen)
				{
					len = fin.Read(bin, 0, 4096);
					// Writes only the len bytes just read, which on the last read may be fewer
					// than 4096.
					encStream.Write(bin, 0, len);
					rdlen = rdlen + len;
				}

				// FlushFinalBlock makes the transform process and write its last block. Closing
				// the CryptoStream also closes fout, so the later Close calls find it already
				// closed.
				encStream.FlushFinalBlock();
				encStream.Close();			

				fin.Close();
				fout.Close();

				return true;

			}
			catch (Exception exp)
			{
				throw new RootException("/pcDataProtector/EncryptOrDecryptFile/", exp.Message);
			}
			finally
			{
				// The finally closes the streams again so they are released on the failure path;
				// Close on a stream that is already closed does nothing.
				if (fin != null)
				{
					fin.Close();
				}
				if (fout != null)
				{
					fout.Close();
				}
			}
		}
		
		#region "編碼"
		/// <summary>
		/// 使用演算法為 MD5 的 HashCode。
		/// </summary>
		/// <param name="sSourceText">純文字。</param>
		public static string GetHashCode(string sSourceText)
		{
			// UnicodeEncoding hashes the text as UTF-16 little-endian, so A is hashed as the two
			// bytes 41 00. The same text hashed from UTF-8 bytes gives a different value.
			byte[] byteValue = new System.Text.UnicodeEncoding().GetBytes(sSourceText);

			byte[] hashBytes = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(byteValue);

			// BitConverter.ToString writes uppercase hex pairs joined by hyphens, so the 16-byte
			// MD5 result becomes a 47-character string.
			return BitConverter.ToString(hashBytes);
		}

		/// <summary>
		/// 使用指定的演算法的 HashCode。
		/// </summary>
		/// <param name="sSourceText">純文字。</param>
		/// <param name="algorithm">指定的編碼演算法。</param>
		public static string GetHashCode(string sSourceText, HashCodeAlgorithm algorithm)
		{
			byte[] byteValue = new System.Text.UnicodeEncoding().GetBytes(sSourceText);
			byte[] hashBytes = null;

			// An algorithm value other than MD5 or SHA1 leaves hashBytes null, and
			// BitConverter.ToString then throws ArgumentNullException.
			switch(algorithm)
			{
				case HashCodeAlgorithm.MD5:
					hashBytes = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(byteValue);
					break;
				case HashCodeAlgorithm.SHA1:
					// SHA1 gives 20 bytes, printed as 59 characters.
					hashBytes = (new SHA1CryptoServiceProvider()).ComputeHash(byteValue);
					break;
			}

			return BitConverter.ToString(hashBytes);
		}

		#endregion
	
		public enum HashCodeAlgorithm { MD5=1, SHA1=2 };
		/// <summary>
		/// Chooses which transformer EncryptOrDecryptFile builds; it is private, so only this class
		/// can pass it.
		/// </summary>
		private enum CryptoAction { actionEncrypt=1, actionDecrypt=2 };
	}
}
