/*
 * String and file-path helpers: 1-based substring search that returns 0 when nothing is found,
 * splitting and joining paths around the backslash separator, shortening a long path for display,
 * and checks that report whether text parses as int, float or DateTime. The InStrN and InStrRevN
 * overloads that take an occurrence count share NthOccurrence, and SetPath and GetBaseFileName
 * build on GetFileName; the other helpers stand alone.
 */
using System;
using System.IO;

namespace Root.Text
{
    public class pcString
    {
        public pcString()
        {
        }

        //傳回輸入字串的 InStrN
        public int InStrN(string cSearchFor, string cSearchIn)
        {
            // Shifts the 0-based IndexOf result to 1-based, so a miss (-1) becomes 0; "b" in "abc"
            // gives 2.
            return cSearchIn.IndexOf(cSearchFor) + 1; 
        }

        public int InStrN(string cSearchFor, string cSearchIn, int nOccurence)
        {
            return NthOccurrence(cSearchFor, cSearchIn, nOccurence, 1); 
        }

        public int InStrRevN(string cSearchFor, string cSearchIn)
        {
            // Applies the same 1-based shift to the last match: "a" in "banana" has LastIndexOf 5
            // and is returned as 6.
            return cSearchIn.LastIndexOf(cSearchFor) + 1; 
        }

        public int InStrRevN(string cSearchFor, string cSearchIn, int nOccurence)
        {
            return NthOccurrence(cSearchFor, cSearchIn, nOccurence, 0); 
        }

		/// <summary>
		/// Finds the nOccurence-th match, scanning forward when nMode is 1 and backward from the
		/// end otherwise, and returns its 1-based position or 0. Forward trace for "a" in "banana",
		/// occurrence 2: the first match is at 1, the start moves to 2, the next match is at 3, so
		/// 4 is returned. A count of 0 or less skips the loop and gives 0.
		/// </summary>
		private int NthOccurrence(string cSearchFor, string cSearchIn, 
                         int nOccurence, int nMode)
		{
			int i = 0;
			int j = 0;
            int nStart = 0;

			if (nMode == 1) 
			{
                nStart = 0;
            }
			else
			{
                nStart = cSearchIn.Length;
			} // fi

			i = 1;
			for (; i <= nOccurence; i++)
			{
                if (nMode == 1) 
				{
                    nStart = cSearchIn.IndexOf(cSearchFor, nStart);
				}
				else 
				{
                    // Once a backward step has pushed the start below 0, this yields -1 instead of
                    // searching, so the loop stops.
                    nStart = nStart < 0 ? -1 : cSearchIn.LastIndexOf(cSearchFor, nStart);
				} // fi

				if (nStart < 0)
				{
                    break;
				} // fi

				j++;
				if (j == nOccurence) 
				{
                    return nStart + 1;
				} // fi

				if (nMode == 1) 
				{
                    // Moves one past the last match so the next search cannot find the same
                    // position; overlapping matches are still counted, so "aa" occurs twice in
                    // "aaa".
                    nStart++;
				}
				else 
				{
                    nStart--;
				} // fi
			} // next

			return 0;
		}

        //尾部加上 "\"
		public static string AddBackSlash(string cPath)
		{
			// Trims both ends first, so "C:\temp " becomes "C:\temp\", and input that already ends
			// in a backslash is only trimmed.
			if ((cPath.Trim()).EndsWith("\\"))
			{
				return cPath.Trim( );
			}
			else
			{
                return cPath.Trim() + "\\";
			}
		}

        //文件路徑地檢查
        //cFileNameWithPath 檔案的絕對路徑
        //nMaxLenth 最大處理路徑的長度
		public static string DisplayPath(string cFileNameWithPath, int nMaxLength)
		{
			// Shortens a backslash path to at most nMaxLength characters by keeping whole trailing
			// segments and, when there is room, a prefix made of the first segment plus "\...".
			// With "C:\a\bb\file.txt" and 15: "\file.txt" takes 9, the 6-character "C:\..." fits
			// beside it and is reserved, and "\bb" would reach 18, so "C:\...\file.txt" is
			// returned.
			if (cFileNameWithPath.Length <= nMaxLength)
			{
				return cFileNameWithPath;
			}

			char[] charSeparator = {'\\'};
			string [] aPath = cFileNameWithPath.Split(charSeparator);
            
			string cParPath = aPath [0] + "\\...";
			// The prefix length is the first segment plus the four characters of "\...".
			int nParPath    = aPath [0].Length + 4;
			
			string cOut = "";
			int nLSoFar = cOut.Length;
			bool bPro   = false;

			string cToken = "";
			int nTLen = 0;
			int i = 0;

			for (i = aPath.Length - 1; i > -1; i += -1)
			{
				cToken = "\\" + aPath [i];
				nTLen = cToken.Length;

				if ((nLSoFar + nTLen) > nMaxLength)
				{
					break;
				}

				cOut = cToken + cOut;
				nLSoFar = nLSoFar + nTLen;

				// The prefix is reserved at most once, as soon as it fits next to the segments
				// taken so far; any later segment must then fit in the space that remains.
				if ((!bPro) && ((nLSoFar + nParPath) <= nMaxLength))
				{
					bPro = true;
					nLSoFar = nLSoFar + nParPath ;
				}
			}

			if (bPro)
			{
                cOut = cParPath + cOut;
			}

			// When even the last segment with its backslash is too long, only the first nMaxLength
			// characters of the last segment are returned.
			if (cOut.Length == 0) 
			{
                cOut = aPath [aPath.Length-1].Substring(0, nMaxLength);
			}
			return cOut;
		}

        //設定啟始的路徑與檔名取得該路徑
		public static string SetPath(string cFileName, string cPath)
		{
			cPath = cPath.Trim();
			// Only the name part of cFileName is kept, so any directory it contains is dropped
			// before joining.
			cFileName = GetFileName(cFileName.Trim());

			// An empty path gives just the file name; otherwise exactly one backslash is placed
			// between path and name.
			if (cPath.Length == 0)
				return cFileName;

			if (cPath.Substring(cPath.Length-1,1) == "\\")
				return cPath + cFileName;
			else
				return cPath + "\\" + cFileName;
		}

		//由絕對路徑中取出檔名及附屬檔名
		public static string GetFileName(string cFileName)
		{
			FileInfo info = new FileInfo(cFileName);
			return info.Name;
		}

        //由絕對路徑中取出磁碟機名稱
		public static string GetDrive(string cPath)
		{
            // GetDirectoryRoot returns a root such as "C:\", and removing the backslashes leaves
            // "C:".
            string cDrive = System.IO.Directory.GetDirectoryRoot(cPath);
            cDrive = cDrive.Replace("\\", "");
            return cDrive;
        }

        //由絕對路徑中取出路徑
		public static string GetPath(string cPath)
		{
            string cRetVal = cPath.Trim();
            // Returns everything before the last backslash, so "C:\a\b.txt" gives "C:\a"; text
            // without a backslash gives an empty string.
            if (cRetVal.IndexOf("\\") == -1)
            {
                return "";
            }
            else
            {
                return cRetVal.Substring(0, cRetVal.LastIndexOf("\\"));
            } // fi
		}

        //由絕對路徑中取出純檔名(不要副檔名)
		public static string GetBaseFileName(string cPath)
		{
			string cFileName = GetFileName(cPath.Trim());
			// Cuts at the last dot only, so "report.tar.gz" gives "report.tar"; a name with no dot
			// is returned whole.
			if (cFileName.IndexOf(".") == -1)
			{
				return cFileName;
			}
			else
			{
				return cFileName.Substring(0, cFileName.LastIndexOf("."));
			} // fi
		}
       

        public static bool IsInt(string sInputV)
        {
            // Int32.Parse uses the current culture, and any exception, such as one for null or
            // out-of-range input, is reported as false.
            try
            {
                Int32.Parse(sInputV);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool IsInt32(string sInputV, ref Int32 iOutputV)
        {
            Int32 iOut = 0;
            try
            {
                iOut = Int32.Parse(sInputV);
                iOutputV = iOut;
                return true;
            }
            catch
            {
                // On failure the ref output is set to 0 instead of being left as it was.
                iOutputV = iOut;
                return false;
            }
        }

        public static bool IsFloat(string sInputV)
        {
            try
            {
                float.Parse(sInputV);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool IsFloat(string sInputV, ref float iOutputV)
        {
            float fOut = 0;
            try
            {
                fOut = float.Parse(sInputV);
                iOutputV = fOut;
                return true;
            }
            catch
            {
                iOutputV = fOut;
                return false;
            }
        }

        public static bool IsDateTime(string sInputV)
        {
            try
            {
                DateTime.Parse(sInputV);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool IsDateTime(string sInputV, ref DateTime iOutputV)
        {
            // new DateTime() is DateTime.MinValue, which is what the ref output receives when
            // parsing fails.
            DateTime dOut = new DateTime();
            try
            {
                dOut = DateTime.Parse(sInputV);
                iOutputV = dOut;
                return true;
            }
            catch
            {
                iOutputV = dOut;
                return false;
            }
        }

    }
}
