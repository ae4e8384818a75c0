/*
 * Lists files and installed printers, tidies and shortens paths for display, looks up a logical
 * drive's type, and builds date-based folder trees. The instance methods stand alone, except
 * DriveType, which reduces a path to its drive name through GetDrive before querying
 * Win32_LogicalDisk over WMI. CreateFolderByDate first creates every level of the root path
 * through CreateRootFolder, which walks the path one backslash at a time. It then adds year, month
 * or day folders through _CreateFolder, which can delete and recreate the last level. The two
 * public static folder methods rethrow any failure as RootException.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Management;
using System.Drawing.Printing;

namespace Root.Storage
{
	/// <summary>
	/// 提供目錄與檔案列舉、印表機列舉、路徑顯示縮減、磁碟機類型查詢以及依日期建立資料夾等功能。
	/// </summary>
	public class pcDirFile
	{
		public pcDirFile()
		{
		}

		/// <summary>
		/// Splits the skeleton at its last backslash into a directory and a wildcard pattern for
		/// Directory.GetFiles, so "C:\logs\*.txt" searches "C:\logs" for "*.txt". The skeleton must
		/// contain a backslash; otherwise LastIndexOf returns -1 and Substring(0, -1) throws.
		/// </summary>
		public string[] DirArray(string cFileSkeleton)
		{
			/// <summary> 傳回符合傳入檔案名稱格式的檔案陣列集合</summary>
			/// <param name="cFileSkeleton">檔案名稱格式,檔名可使用萬用字元（*、?）,名稱中不可包含":"</para>
			string[] mFilters;
			string cDir;
			string cFileName;
			cDir = cFileSkeleton.Substring(0, cFileSkeleton.LastIndexOf(@"\"));
			cFileName = cFileSkeleton.Substring(cFileSkeleton.LastIndexOf(@"\") + 1);
			mFilters = Directory.GetFiles(cDir, cFileName);
			return mFilters;
		}
		
		public System.Collections.IEnumerator DirCollection(string cFileSkeleton)
		{
			/// <summary> 傳回符合傳入檔案名稱格式的檔案對應陣列枚舉子</summary>
			/// <param name="cFileSkeleton">檔案名稱格式,檔名可使用萬用字元（*、?）,名稱中不可包含":"</para>
			return DirArray(cFileSkeleton).GetEnumerator();
		}
		
		public int PrintersArray(ref string[] arPrinters)
		{
			/// <summary> 傳回系統中可用的印表機陣列集合</summary>
			/// <param name="arPrinters">印表機名稱陣列字串</para>
			// Two passes: the first counts to size the array, Reset rewinds before filling. The
			// return value equals arPrinters.Length.
			System.Collections.IEnumerator PrintSetting_Enumerator = PrinterSettings.InstalledPrinters.GetEnumerator();
			int i = 0;
			while (PrintSetting_Enumerator.MoveNext())
			{
				i ++;
			}
	
			arPrinters = new string[i];
			i = 0;
			PrintSetting_Enumerator.Reset();
			while (PrintSetting_Enumerator.MoveNext())
			{
				// InstalledPrinters is a StringCollection, so Current is already the printer name.
				arPrinters[i] = PrintSetting_Enumerator.Current.ToString();
				i ++;
			}
			return i;
		}
		
		public System.Collections.IEnumerator PrintersCollection()
		{
			/// <summary> 傳回系統中可用的印表機集合</summary>
			return PrinterSettings.InstalledPrinters.GetEnumerator();
		}
		
		/// <summary>
		/// Trims both ends before testing, so "C:\data " becomes "C:\data\" and a trailing
		/// backslash is never doubled; an all-blank input becomes "\".
		/// </summary>
		public string AddBackSlash(string cPath)
		{
			/// <summary> 構造目錄路徑名稱字串路徑擴充者</summary>
			/// <param name="cPath">目迄路徑字串</para>
			if (cPath.Trim().EndsWith(@"\"))
			{
				return cPath.Trim();
			}
			else
			{
				return cPath.Trim() + @"\";
			}
		}
		
		/// <summary>
		/// Builds the result from the last segment backwards and stops at the first segment that no
		/// longer fits. It puts the root plus "\..." in front only when there is room, and cuts the
		/// file name itself as a last resort.
		/// </summary>
		public string DisplayPath(string cFileNameWithPath, int nMaxLength)
		{
			/// <summary> 構造指定檔名字串路徑擴充者，其長度不大於nMaxLength</summary>
			/// <param name="cFileNameWithPath">路徑檔名字串</para>
			/// <param name="nMaxLength">指定縮減字串長度</para>
			/// <example> 以下程式碼說明如何:
			/// C# codes:
			///  pcDirFile mBelbevoPicDirFile = new Root.Storage.pcDirFile();
			///  TextBox1.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath + "\\Root.Storage\\pcFile.cs",50);
			///  TextBox2.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath + "\\Root.Storage\\pcFile",50);
			///  TextBox3.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath + "\\Root.Storage",50);
			///  TextBox4.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath,50);
			///  TextBox5.Text = mBelbevoPicDirFile.DisplayPath("c:\root",3);
			///  TextBox6.Text = mBelbevoPicDirFile.DisplayPath("",50);
			/// VB.NET codes:
			///  Dim mBelbevoPicDirFile As New Root.Storage.pcDirFile
			///  TextBox1.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath & "\Root.Storage\pcFile.cs",50)
			///  TextBox2.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath & "\Root.Storage\pcFile",50)
			///  TextBox3.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath & "\Root.Storage",50)
			///  TextBox4.Text = mBelbevoPicDirFile.DisplayPath(Application.StartupPath,50)
			///  TextBox5.Text = mBelbevoPicDirFile.DisplayPath("c:\root",3)
			///  TextBox6.Text = mBelbevoPicDirFile.DisplayPath("",50)
			/// </para>
			///</example></para>
			char[] cSeparator;
			string[] aPath;
			string cPrefix;
			int nPrefixLength;
			string cReturnValue;
			int total;
			bool addedPrefix;
			string cSegment;
			int nSegmentLength;
			if (cFileNameWithPath.Length <= nMaxLength)
			{
				return cFileNameWithPath;
			}
			cSeparator = @"\".ToCharArray();
			aPath = cFileNameWithPath.Split(cSeparator);
			cPrefix = aPath[0] + @"\...";
			// Budget reserved once for the root and "\..." prefix, e.g. "C:" gives 6.
			nPrefixLength = aPath[0].Length + 4;
			cReturnValue = "";
			total = cReturnValue.Length;
			addedPrefix = false;
			cSegment = "";
			nSegmentLength = 0;
			// Example: "C:\data\reports\file.txt" (24 characters) with nMaxLength 20 takes
			// "\file.txt" (total 9), reserves the prefix (total 15), then stops because "\reports"
			// would reach 23, giving "C:\...\file.txt".
			for (int i = aPath.Length - 1; i > - 1; i --)
			{
				cSegment = @"\" + aPath[i];
				nSegmentLength = cSegment.Length;
				if (total + nSegmentLength > nMaxLength)
				{
					break;
				}
				else
				{
					cReturnValue = cSegment + cReturnValue;
					total = total + nSegmentLength;
					// Total only grows, so if the prefix does not fit right after the first
					// accepted segment, it never fits later.
					if (!addedPrefix && total + nPrefixLength <= nMaxLength)
					{
						addedPrefix = true;
						total = total + nPrefixLength;
					}
				}
			}
			if (addedPrefix == true)
			{
				cReturnValue = cPrefix + cReturnValue;
			}
			if (cReturnValue.Length == 0)
			{
				// Nothing was accepted, so "\" plus the last segment exceeded nMaxLength; the
				// segment therefore has at least nMaxLength characters and this Substring cannot
				// run past its end.
				cReturnValue = aPath[aPath.Length - 1].Substring(0, nMaxLength);
			}
			return cReturnValue;
		}
		
		/// <summary>
		/// Returns the Win32_LogicalDisk DriveType code, or -1 when WMI reports no disk with that
		/// name.
		/// </summary>
		public int DriveType(string tcDrive)
		{
			/// <summary>傳回指定邏輯磁碟機的類型，不存在時傳回 -1</summary>
			/// <param name="tcDrive">欲檢查邏輯磁碟機</para>
			/// <returns>0:"unknown",1:"not available",2:"removable",3:"hard drive",4:"network",5:"cd-rom",6:"ram disk"</returns>
			// Usage:
			// int i= -1;
			// i = this.DriveType("c:");
			int mReturnValue = - 1;
			// Remove any backslashes from the drive root.
			tcDrive = this.GetDrive(tcDrive.Trim()).ToUpper();
			// Embedded double quotes are backslash-escaped so they cannot end the WQL string
			// literal early.
			SelectQuery mSelectQuery = new SelectQuery("SELECT Name, DriveType, FreeSpace FROM Win32_LogicalDisk where Name = \"" + tcDrive.Replace("\"", "\\\"") + "\"");
			ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(mSelectQuery);
			// If several objects matched, the last one's DriveType wins; with none, the -1 default
			// stays.
			foreach (ManagementBaseObject mDisk in mSearcher.Get())
			{
				mReturnValue = int.Parse(mDisk["DriveType"].ToString());
			}
			return mReturnValue;
		}
		
		/// <summary>
		/// GetDirectoryRoot("c:\temp") yields "c:\", and removing backslashes leaves "c:", the form
		/// Win32_LogicalDisk uses in Name.
		/// </summary>
		private string GetDrive(string cPath)
		{
			string mReturnValue = Directory.GetDirectoryRoot(cPath);
			mReturnValue = mReturnValue.Replace(@"\", "");
			return mReturnValue;
		}
		
		/// <summary>
		/// Values are single bits, but CreateFolderByDate compares with exact cases, so a combined
		/// value matches none of them.
		/// </summary>
		public enum CreateFolderType
		{
			Simple = 1,
			Cascade = 2,
			NotByDate = 4
		}
		
		public enum CreateDateBase
		{
			Year = 1,
			Month = 2,
			Day = 4
		}
		
		/// <summary>
		/// Returns the deepest folder created, or the root for NotByDate. An unmatched CreateType
		/// or DateBase still creates the root but returns "".
		/// </summary>
		public static string CreateFolderByDate(string sRootPath, DateTime dtDate, CreateFolderType CreateType, CreateDateBase DateBase, bool bOverWrite)
		{
			string sCreatePath = "";
			try
			{
				sRootPath = sRootPath.Trim();
				if (! sRootPath.EndsWith(@"\"))
				{
					sRootPath = sRootPath + @"\";
				}
				// 建立根目錄
				if (sRootPath.Substring(0, 2) == @"\\")
				{
					// For "\\srv\share\x\" the second backslash after the leading pair sits at
					// index 5, so the search starts at 6 and the first folder created is
					// "\\srv\share\".
					CreateRootFolder(sRootPath, sRootPath.Substring(2).IndexOf(@"\") + 3);
				}
				else
				{
					// Starting at 4 skips the "C:\" drive root, so the first folder created is the
					// first directory below it. The root must be at least two characters after the
					// backslash is added, or Substring(0, 2) throws.
					CreateRootFolder(sRootPath, 4);
				}
				// 建立根目錄
				string sY;
				string sM;
				string sD;
				// Format strings give a four-digit year and zero-padded month and day, so the
				// names sort in date order.
				sY = dtDate.ToString("yyyy");
				sM = dtDate.ToString("MM");
				sD = dtDate.ToString("dd");
				// Simple joins the parts into one folder name such as root\yyyyMM\. Cascade nests
				// them as root\yyyy\MM\dd\. It creates the upper levels without overwrite so their
				// other children survive.
				switch(CreateType)
				{
					// 簡單
					case pcDirFile.CreateFolderType.Simple:
						switch(DateBase)
						{
							case pcDirFile.CreateDateBase.Year: // 日期基準
								sCreatePath = sRootPath + sY + @"\";
								_CreateFolder(sCreatePath, bOverWrite);
								break;
							case pcDirFile.CreateDateBase.Month: // 日期基準
								sCreatePath = sRootPath + sY + sM + @"\";
								_CreateFolder(sCreatePath, bOverWrite);
								break;
							case pcDirFile.CreateDateBase.Day: // 日期基準
								sCreatePath = sRootPath + sY + sM + sD + @"\";
								_CreateFolder(sCreatePath, bOverWrite);
								break;
						} // 日期基準
						// 簡單
						break;
					case pcDirFile.CreateFolderType.Cascade: // 階層
						switch(DateBase)
						{
							case pcDirFile.CreateDateBase.Year: // 日期基準
								sCreatePath = sRootPath + sY + @"\";
								_CreateFolder(sCreatePath, bOverWrite);
								break;
							case pcDirFile.CreateDateBase.Month: // 日期基準
								// Only the last level is recreated empty with bOverWrite; the year
								// folder above it keeps its other months.
								sCreatePath = sRootPath + sY + @"\";
								_CreateFolder(sCreatePath, false);
								sCreatePath = sRootPath + sY + @"\" + sM + @"\";
								_CreateFolder(sCreatePath, bOverWrite);
								break;
							case pcDirFile.CreateDateBase.Day: // 日期基準
								sCreatePath = sRootPath + sY + @"\";
								_CreateFolder(sCreatePath, false);
								sCreatePath = sRootPath + sY + @"\" + sM + @"\";
								_CreateFolder(sCreatePath, false);
								sCreatePath = sRootPath + sY + @"\" + sM + @"\" + sD + @"\";
								_CreateFolder(sCreatePath, bOverWrite);
								break;
						} // 日期基準
						break;
					case pcDirFile.CreateFolderType.NotByDate: // 沒有日期
						sCreatePath = sRootPath;
						break;
				} // 建立階層
				return sCreatePath;
			}
			catch (Exception Ex)
			{
				throw new RootException("/pcDirFile/CreateFolderByDate", Ex.Message);
			}
		}
		
		/// <summary>
		/// With bOverWrite, an existing folder is deleted recursively with all its contents before
		/// being recreated empty. Without it, CreateDirectory leaves an existing folder untouched.
		/// </summary>
		private static void _CreateFolder(string sPath, bool bOverWrite)
		{
			if (bOverWrite == true && Directory.Exists(sPath) == true)
			{
				Directory.Delete(sPath, true);
			}
			Directory.CreateDirectory(sPath);
		}
		
		/// <summary>
		/// Finds the next backslash at or after iKey, creates everything up to and including it,
		/// then recurses past it. It stops when no backslash remains, so a path without a trailing
		/// backslash never creates its last segment.
		/// </summary>
		public static void CreateRootFolder(string sPath, int iKey)
		{
			try
			{
				int i = sPath.IndexOf(@"\", iKey);
				if (i > 0)
				{
					_CreateFolder(sPath.Substring(0, i + 1), false);
					CreateRootFolder(sPath, i + 1);
				}
			}
			catch (Exception Ex)
			{
				throw new RootException("/pcDirFile/CreateRootFolder", Ex.Message);
			}
		}
	}
	
}
