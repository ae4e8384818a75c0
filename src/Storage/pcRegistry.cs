/*
 * Writes and reads string values under a registry hive chosen by the RegistryMember enum.
 * RegistryWrite maps the enum to a hive with a switch, while RegistyRead converts it by name to
 * RegistryHive. Both collapse doubled backslashes in the subkey path, open or create the subkey,
 * and close it in finally. Every failure is printed to the console and rethrown as RootException.
 * The exception carries a location tag, a Chinese explanation picked by exception type, and _iErr.
 */
using System;
using Microsoft.Win32;

namespace Root.Storage
{
	public class pcRegistry
	{
		/// <summary>
		/// Passed as the error code with every RootException; nothing in this class assigns it, so
		/// it carries its default of 0.
		/// </summary>
		private int _iErr;
		
		/// <summary>
		/// RegistryMember
		///	</summary>
		public enum RegistryMember
		{
			/// <summary>
			/// The values are single bits, and both methods expect exactly one member. RegistyRead
			/// also depends on each name matching a RegistryHive name.
			/// </summary>
			ClassesRoot = 1,
			CurrentConfig = 2,
			CurrentUser = 4,
			DynData = 8,
			LocalMachine = 16,
			PerformanceData = 32,
			Users = 64,
		}
		
		/// <summary>
		/// RegistryWrite
		///	</summary>
		///	<param name="Root">引數0</param>
		///	<param name="Catalogue">引數1</param>
		///	<param name="Key">引數2</param>
		///	<param name="Value">引數3</param>
		public bool RegistryWrite(RegistryMember Root, string Catalogue, string Key, string Value)
		{
			// Returns true on success and never returns false, since every failure path throws.
			RegistryKey oReg = null;
			
			// The replacement runs only when the first doubled backslash is past position 0, so
			// "Software\\App" becomes "Software\App".
			if (Catalogue.IndexOf(@"\\") > 0)
			{
				Catalogue = Catalogue.Replace(@"\\", @"\");
			}
			
			try
			{
				switch(Root)
				{
					case RegistryMember.ClassesRoot:
						oReg =Registry.ClassesRoot.CreateSubKey(Catalogue); 
						break;
					case RegistryMember.CurrentConfig:
						oReg =Registry.CurrentConfig.CreateSubKey(Catalogue);  					
						break;
					case RegistryMember.CurrentUser:
						oReg =Registry.CurrentUser.CreateSubKey(Catalogue);  
						break;
					case RegistryMember.DynData:
						oReg =Registry.DynData.CreateSubKey(Catalogue); 
						break;
					case RegistryMember.LocalMachine:
						oReg =Registry.LocalMachine.CreateSubKey(Catalogue); 
						break;
					case RegistryMember.PerformanceData:
						oReg =Registry.PerformanceData.CreateSubKey(Catalogue); 
						break;
					case RegistryMember.Users:
						oReg =Registry.Users.CreateSubKey(Catalogue); 
						break;
					// An unmatched Root leaves oReg null, so SetValue below raises
					// NullReferenceException, which the final catch rethrows as RootException.
					default:				
						break;	
				}
				// A string value is stored with the registry's string type, replacing any existing
				// value under Key.
				oReg.SetValue(Key,Value);  
				return true;
			}
				
			// 幾種主要例外的處理 
			catch (ArgumentNullException ArgNullEx)
			{
				Console.WriteLine (ArgNullEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","value 為 Null 參考 (在 Visual Basic 為 Nothing) 。"+ArgNullEx.Message,_iErr);				
			}
			catch (ArgumentException ArgEx)
			{
				Console.WriteLine (ArgEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","指定值的長度超出允許的最大長度 (255 字元)。"+ArgEx.Message,_iErr);				
			}
			catch (ObjectDisposedException ObjDisEx)
			{
				Console.WriteLine (ObjDisEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","正接受設定的 RegistryKey 已經關閉 (關閉的機碼無法存取)。"+ObjDisEx.Message,_iErr);
			}
			catch (UnauthorizedAccessException UnautEx)		
			{
				Console.WriteLine (UnautEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","正接受設定的 RegistryKey 為唯讀，並且無法寫入 (例如，它是根層次的節點，或者機碼並未以寫入權限來開啟)。"+UnautEx.Message,_iErr);				
			}
			catch (System.Security.SecurityException SecurityEx)		
			{
				Console.WriteLine (SecurityEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","使用者不具有 RegistryPermission.SetInclude(create, currentKey) 或 RegistryPermission.SetInclude(open, currentKey) 的存取權限。"+SecurityEx.Message,_iErr);
			}
			catch (Exception Ex)
			{
				Console.WriteLine (Ex.Message);
				throw new RootException("/pcRegistry/RegistryWrite",Ex.Message,_iErr);
			}
			finally
			{
				// Closing here releases the handle on success and on every rethrow alike.
				if (oReg != null)
				{
					oReg.Close();
				}
				oReg = null;
			}
		}
		
		/// <summary>
		/// RegistryRead
		///	</summary>
		///	<param name="Root">引數0</param>
		///	<param name="Catalogue">引數1</param>
		///	<param name="Key">引數2</param>
		public string RegistyRead(RegistryMember Root, string Catalogue, string Key)
		{
			RegistryKey oReg=null;
			
			if (Catalogue.IndexOf(@"\\") > 0)
			{
				Catalogue = Catalogue.Replace(@"\\", @"\");
			}
			
			try
			{
				// Opens the hive that Root names (RegistryHive has the same member names); CreateSubKey
				// also creates a missing key here, so a read needs write access to that hive.
				oReg =RegistryKey.OpenBaseKey((RegistryHive)Enum.Parse(typeof(RegistryHive), Root.ToString()), RegistryView.Default).CreateSubKey(Catalogue); 
				if (oReg != null)
				{
					// The same text comes back for a missing value and for a null key, so a caller
					// cannot tell either apart from a stored value with that text. Non-string
					// values go through ToString, so a DWORD reads back as its decimal digits.
					return oReg.GetValue(Key,"Error : Data miss").ToString();  
				}
				else
				{
					return "Error : Data miss";  
				}
			}
				
			// 幾種主要例外的處理 
			catch (ArgumentNullException ArgNullEx)
			{
				Console.WriteLine (ArgNullEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","value 為 Null 參考 (在 Visual Basic 為 Nothing) 。"+ArgNullEx.Message,_iErr);				
			}
			catch (ArgumentException ArgEx)
			{
				Console.WriteLine (ArgEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","指定值的長度超出允許的最大長度 (255 字元)。"+ArgEx.Message,_iErr);				
			}
			catch (ObjectDisposedException ObjDisEx)
			{
				Console.WriteLine (ObjDisEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","正接受設定的 RegistryKey 已經關閉 (關閉的機碼無法存取)。"+ObjDisEx.Message,_iErr);
			}
			catch (UnauthorizedAccessException UnautEx)		
			{
				Console.WriteLine (UnautEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","正接受設定的 RegistryKey 為唯讀，並且無法寫入 (例如，它是根層次的節點，或者機碼並未以寫入權限來開啟)。"+UnautEx.Message,_iErr);				
			}
			catch (System.Security.SecurityException SecurityEx)		
			{
				Console.WriteLine (SecurityEx.Message);
				throw new RootException("/pcRegistry/RegistryWrite","使用者不具有 RegistryPermission.SetInclude(create, currentKey) 或 RegistryPermission.SetInclude(open, currentKey) 的存取權限。"+SecurityEx.Message,_iErr);
			}
			catch (Exception Ex)
			{
				Console.WriteLine (Ex.Message);
				throw new RootException("/pcRegistry/RegistryWrite",Ex.Message,_iErr);
			}
			finally
			{
				if (oReg != null)
				{
					oReg.Close();
				}
				oReg = null;
			}
		}
	}
}
