/*
 * Queries and controls processes and drives on the local machine or a remote Windows machine
 * through WMI, always in the root\cimv2 namespace of the host in _sLocation and with the
 * credentials held in _ConnOption. The constructors store the host and credentials, then read the
 * operating system caption into _sOSType. The process methods use that caption to cut names longer
 * than 15 characters on Windows 2000 before querying by Name. An argument containing a backslash
 * is treated as a full executable path and compared with the ExecutablePath of every process; any
 * other argument is matched by name in a WQL query with quotes and backslashes escaped. Errors are
 * handled differently by each method: some throw RootException, others print to the console and
 * return false or null.
 */
using System;
using System.Management;
using System.IO;
using System.Diagnostics;

//需加入 System.Management 參考
/*
namespace : System.Management
--Management
-----Instrumentation
--------MethodData
--------ParameterData
--------RelationshipStructureElement
-----management
-----ManagementException
-----ManagementOptions
-----ManagementScope
-----EnumerationOptions
-----InvokeMethodOptions
-----ManagementObject
-----ManagementClass (ManagementObject)
-----ManagementObjectCollector
-----ManagementObjectCollection
-----ManagementObjectSearcher
-----ManagementPath
-----ManagementNamedValueCollection
-----GetOptions
-----ObjectGetOptions (GetOptions)
-----AddOptions (GetOptions)
-----DeleteOptions (GetOptions)
-----PutOptions
-----UpdateOptions (PutOptions)
-----RemovedEventArgs
-----ObjectQuery (ManagementQuery)
-----RelatedObjectQuery ( ManagementObjectSearcher)
-----ObjectReadyEventArgs
-----ObjectReadyEventHandler
-----ObjectPutEventArgs
-----ObjectPutEventHandler
-----ManagementInvalidQueryException
-----ManagementPathConvertor
-----ConnectionOptions (ManagementOptions)
-----EventArrivedEventHandler
-----EventArrivedEventArgs
-----EventWatcherOptions
-----ManagementEventWatcher
*/

namespace Root
{
	public class pcWMI
	{
        //名稱空間命名原則
        //多批階的，每一層加 \\
        //root\\cimv2 CIM定義的
        //root\\default 客製化自行設計的
        private ConnectionOptions _ConnOption;
        
        //分別為主機，帳號及密碼
        private string _sLocation = "";
        private string _sAccount = "";
        private string _sPassword = "";
        //作業系統名稱
        private string _sOSType = "";

        #region 初始化
        //當設定是測試本機時用這個
        public pcWMI()
        {
            // Location "." is the local machine; no user name or password is set on the connection
            // options.
            _sLocation = ".";
            _ConnOption = new ConnectionOptions();
            _sOSType = this.GetOSCaption();
        }

        //當設定測試遠端機器時用這個
        public pcWMI(string sLocation, string sAccount, string sPassword)
        {
            _sLocation = sLocation;
            _sAccount = sAccount;
            _sPassword = sPassword;

            _ConnOption = new ConnectionOptions();

            // Credentials are applied only when the host is not ".", since WMI refuses explicit
            // credentials on a local connection.
            if (_sLocation != ".")
            {
                _ConnOption.Username = _sAccount;
                _ConnOption.Password = _sPassword;
            }

            // Construction runs a WMI query; if it fails the caption is empty and the Windows 2000
            // name handling never applies.
            _sOSType = this.GetOSCaption();
        }
        #endregion 

        //WQL 字串中的特殊字元需跳脫
        private static string EscapeWql(string sValue)
        {
            // Backslashes are doubled before quotes are escaped; the reverse order would also
            // double the backslash added for each quote. "O'Neil" becomes "O\'Neil" and "a\b"
            // becomes "a\\b".
            return sValue.Replace(@"\", @"\\").Replace("'", @"\'");
        }

        //檢查是否有該處理程序
        //sProcessNameOrExePath 為程序名稱或是執行檔的絕對路徑
        public bool ProcessIsExisted(string sProcessNameOrExePath)
		{
            ManagementScope scope = new ManagementScope(@"\\" + this._sLocation + @"\root\cimv2", this._ConnOption);
            
            ManagementObjectSearcher moSearcher = null;
            ManagementObjectCollection moCollection = null;
            
            ObjectQuery oQuery;
			
			try
			{
				//用於檢查 VBScript 或批次檔是用這個方式做
                //先判斷指定的字串內是否有 \\
                this.GetOSCaption(); 

                if (sProcessNameOrExePath != "")
				{
					// A backslash marks a full path, which is compared exactly and
					// case-sensitively with each process's ExecutablePath.
					if (sProcessNameOrExePath.IndexOf(@"\") >=0)
					{
                        #region 可以處理路徑
						oQuery = new ObjectQuery("Select * from Win32_Process"); 
						
						moSearcher = new ManagementObjectSearcher(scope,oQuery);
						moCollection = moSearcher.Get();
						foreach (ManagementObject mo in moCollection)
						{
							try 
							{
								// A process whose ExecutablePath cannot be read has null there, so
								// ToString throws; the inner catch prints the error and moves on
								// to the next process.
								if (mo["ExecutablePath"].ToString() == sProcessNameOrExePath) 
								{
									return true; 
								}
							}
							catch (Exception e) 
							{ 
								Console.WriteLine( e.Message ); 
							}
						}
						
						return false; 
                        #endregion 
                    }
                    else
                    {
                        // On Windows 2000 a name longer than 15 characters is queried by its first
                        // 15 characters only, so "averylongprogramname.exe" is looked up as
                        // "averylongprogra".
                        if (sProcessNameOrExePath.Length > 15 && this._sOSType.IndexOf("Windows 2000") >= 0)
                        {
                            //Windows 2000 中不光光是可以由屬性中下搜尋而已要由 Name 來查才行
                            //Win2000 中必需先判斷作業系統才行
                            moCollection = this.GetWMIObjectByQuery("Select * from Win32_Process where Name='" + EscapeWql(sProcessNameOrExePath.Substring(0, 15)) + "'");
                        }
                        else
                        {
                            moCollection = this.GetWMIObjectByQuery("Select * from Win32_Process where Name='" + EscapeWql(sProcessNameOrExePath) + "'");
                        }

                        //當回傳處理程序集合中有值時為真
                        if (moCollection.Count > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
				}
				else
				{
					// An empty argument is not queried; it prints a message and counts as not
					// running.
					Console.WriteLine("Execute file name or path is empty string");
					return false; 
				}
				
			}
			catch (Exception e)
			{
				// Any failure, including a null collection returned by GetWMIObjectByQuery,
				// reaches the caller as a RootException.
				throw new RootException("/pcCommon/ProcessingIsExisted" , e.Message );
			}
		}

		//啟動處理程序
		public bool ProcessStart(string sExecuteFilePath)
		{
			try
			{
                ManagementScope scope = new ManagementScope(@"\\" + this._sLocation + @"\root\cimv2", this._ConnOption);

                ManagementPath path = new ManagementPath("Win32_Process");
                // Class metadata is fetched with a one-second timeout and with amended qualifiers.
                ObjectGetOptions options = new ObjectGetOptions(null, TimeSpan.FromMilliseconds(1000), true);
                ManagementClass classInstance = new
                ManagementClass(scope, path, options);

                ManagementBaseObject inParams =
                        classInstance.GetMethodParameters("Create");
                ManagementClass startupClass =
                    new ManagementClass("WIN32_ProcessStartup");
                // The startup settings object is bound to the same scope as the process class.
                startupClass.Scope = scope;
                startupClass["ShowWindow"] = 1;  //ShowWindow=1 is SW_SHOWNORMAL, so standard
                //window behaviour is maintained

                inParams["CommandLine"] = sExecuteFilePath;
                inParams["ProcessStartupInformation"] = startupClass;

                // Win32_Process.Create runs the command line on the target host; returnValue 0
                // means the process was created, and any other code gives false.
                ManagementBaseObject outParams = classInstance.InvokeMethod("Create", inParams, null);
                int iReturnValue = int.Parse(outParams["returnValue"].ToString());
		  
			
			    Console.WriteLine("process returned: " + iReturnValue );
                Console.WriteLine("Process ID: " + outParams["processId"]);
				
				if (iReturnValue == 0)
				{
					return true;
				}
				else
				{
					return false; 
				}
				
			}
			catch (Exception e)
			{
				// Unlike ProcessIsExisted, this method only prints errors and returns false.
				Console.WriteLine( e.Message);
				return false;
			}
		}
		//當殺掉處理和程序時需有相對的權限才行
		public bool ProcessStop(string sProcessNameOrExePath)
		{
            // The same argument array is passed to every Terminate call, and its entries are left
            // null.
            object[] oTerminate = new object[2];
            ManagementScope scope;
            ManagementObjectSearcher moSearcher;
            ManagementObjectCollection moCollection;
            ObjectQuery oQuery;
			
			try
			{
                scope = new ManagementScope(@"\\" + this._sLocation + @"\root\cimv2", this._ConnOption);

                moSearcher = null;
                moCollection = null;

				//用於檢查 VBScript 或批次檔是用這個方式做
				//先判斷指定的字串內是否有 \\
				
				if (sProcessNameOrExePath.IndexOf(@"\") >=0)
				{
                    #region 可以處理路徑
					// Path branch: terminates every process whose ExecutablePath matches exactly,
					// logging and skipping any it cannot read or stop, and returns true even when
					// nothing matched.
					oQuery = new ObjectQuery("Select * from Win32_Process"); 
				
					moSearcher = new ManagementObjectSearcher(scope,oQuery);
					moCollection = moSearcher.Get();
					foreach (ManagementObject mo in moCollection)
					{
						try 
						{
							if (mo["ExecutablePath"].ToString() == sProcessNameOrExePath) 
							{
                                mo.InvokeMethod("Terminate", oTerminate);
							}
						}
						catch (Exception e) 
						{ 
							Console.WriteLine( e.Message ); 
						}
					}
                    return true;
                    #endregion
                }
				else
				{
                    // Name branch: terminates every process the name query returns and returns
                    // true even when none was found; a Terminate that fails ends the loop through
                    // the outer catch, which returns false.
                    if (this._sOSType.IndexOf("Windows 2000") >= 0 && sProcessNameOrExePath.Length > 15)
                    {
                        oQuery = new ObjectQuery("Select * from Win32_Process Where Name = '" + EscapeWql(sProcessNameOrExePath.Substring(0, 15)) + "'");
                    }
                    else
                    {
                        oQuery = new ObjectQuery("Select * from Win32_Process Where Name = '" + EscapeWql(sProcessNameOrExePath) + "'");
                    }
					
					moSearcher = new ManagementObjectSearcher(scope,oQuery);
                    moCollection = moSearcher.Get();
					foreach (ManagementObject mo in moCollection) 
					{
						mo.InvokeMethod("Terminate", oTerminate);

                        Console.WriteLine("Name : " + mo["name"].ToString());
					}
					return true;
				}

				
			}
			catch (Exception e)
			{
                Console.WriteLine(e.Message);
				return false; 
			}
		}

        //傳回指定的程式的執行數目
        public int ProcessRunningCount(string sProcessNameOrExePath)
        {
            ManagementScope scope;
            ManagementObjectSearcher moSearcher;
            ManagementObjectCollection moCollection;
            ObjectQuery oQuery;

            try
            {
                scope = new ManagementScope(@"\\" + this._sLocation + @"\root\cimv2", this._ConnOption);
                moSearcher = null;
                moCollection = null;

                // The path branch counts exact ExecutablePath matches and skips processes it
                // cannot read; the name branch returns the size of the name query's result.
                if (sProcessNameOrExePath.IndexOf(@"\") >= 0)
                {
                    #region 可以處理路徑
                    int iCount = 0;
                    oQuery = new ObjectQuery("Select * from Win32_Process");

                    moSearcher = new ManagementObjectSearcher(scope, oQuery);
                    moCollection = moSearcher.Get();
                    foreach (ManagementObject mo in moCollection)
                    {
                        try
                        {
                            if (mo["ExecutablePath"].ToString() == sProcessNameOrExePath)
                            {
                                iCount++; 
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                    return iCount;
                    #endregion
                }
                else
                {
                    if (this._sOSType.IndexOf("Windows 2000") >= 0 && sProcessNameOrExePath.Length > 15)
                    {
                        oQuery = new ObjectQuery("Select * from Win32_Process Where Name = '" + EscapeWql(sProcessNameOrExePath.Substring(0, 15)) + "'");
                    }
                    else
                    {
                        oQuery = new ObjectQuery("Select * from Win32_Process Where Name = '" + EscapeWql(sProcessNameOrExePath) + "'");
                    }

                    moSearcher = new ManagementObjectSearcher(scope, oQuery);
                    moCollection = moSearcher.Get();
                   
                    return  moCollection.Count;
                }


            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // The error is printed and also rethrown as a RootException, so callers must catch
                // it.
                throw new RootException("/pcCommon/ProcessRunningCount", e.Message);
            }
        }
        //使用判斷目前有幾個磁碟機
        public string[] GetLogicalDriveCollection()
        {
            string sLogicalDrive = "";
            try
            {
                ManagementScope msScope = new ManagementScope(@"\\" + this._sLocation + @"\root\cimv2", this._ConnOption);
                ObjectQuery oQuery = new ObjectQuery("Select * from Win32_LogicalDisk");
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(msScope, oQuery);
                ManagementObjectCollection moCollection = moSearcher.Get();
                foreach (ManagementObject moDisk in moCollection)
                {
                    Console.WriteLine(moDisk.Properties["Caption"].Value + " : " + moDisk.Properties["Name"].Value);

                    // Captions are joined with a leading comma, as in ",C:,D:", which is removed
                    // before splitting into {"C:", "D:"}.
                    sLogicalDrive += "," + moDisk.Properties["Caption"].Value;
                }

                if (sLogicalDrive != "")
                {
                    sLogicalDrive = sLogicalDrive.Substring(1);
                    return (sLogicalDrive.Split(",".ToCharArray()));
                }
                else
                {
                    // Finding no disks and any failure both give null, not an empty array.
                    return null ;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message );
                return null;
            }
        }
        //傳回作業系統描述
        public string GetOSCaption()
        {
            ManagementObjectCollection moCollection ;
            try
            {

                // Only the first result's Caption is returned; no result, or any error including a
                // null collection, gives an empty string.
                moCollection = this.GetWMIObjectByQuery("Select Caption from Win32_OperatingSystem");

                foreach (ManagementObject mo in moCollection)
                {
                    return mo.Properties["Caption"].Value.ToString() ;
                }

                return "";
            }
            catch
            {
                return "";
            }
        }
        //記得要使用參考 using System.Management;...其實也可以不一定
        public ManagementObjectCollection GetWMIObjectByQuery(string sQueryString)
        {
            try
            {
                // Runs any WQL text against root\cimv2 on the configured host; on failure it
                // prints the message and returns null, which callers have to check.
                ManagementScope msScope = new ManagementScope(@"\\" + this._sLocation + @"\root\cimv2", this._ConnOption);
                ObjectQuery oQuery = new ObjectQuery(sQueryString);
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(msScope, oQuery);
                ManagementObjectCollection moCollection = moSearcher.Get();

                return moCollection;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                return null;
            }
        }
    }
}
