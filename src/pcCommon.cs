/*
 * Groups small helpers: in-place bubble sorts for string, int and float arrays, BinaryFormatter
 * saving and loading of an object graph, and a days-in-month lookup. The string sort sets the
 * thread's culture to zh-TW and leaves it set, so later culture-dependent calls on that thread,
 * such as DateTime.Parse in getMaxDayOfMonth, follow it. Both getMaxDayOfMonth overloads pass year
 * and month to maxDate.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Root
{
	public class pcCommon
	{
		public pcCommon()
		{
		}

		/// <summary>
		/// 將陣列排序。
		/// </summary>
		/// <param name="arInput">陣列</param>
		public static void ArraySort(ref string[] arInput)
		{
			string str="";
			
			try
			{
				// String.Compare uses the current culture, so this line sets the ordering rules;
				// the setting stays on the thread after the method returns.
				System.Threading.Thread.CurrentThread.CurrentCulture=new System.Globalization.CultureInfo("zh-TW");
				// Each outer pass moves the largest remaining item to the end, so the inner bound
				// shrinks by i. For 3,1,2 the first pass swaps twice to give 1,2,3 and the second
				// pass swaps nothing. An empty or one-item array skips the loop; a null array
				// throws, and that exception is wrapped with the method path.
				for (int i=0; i<arInput.Length-1; ++i)
				{
					for (int j=1; j<arInput.Length-i; ++j)
					{
						int iSort = String.Compare(arInput[j-1], arInput[j]);
						if (iSort > 0)
						{
							str     = arInput[j-1];
							arInput[j-1] = arInput[j];
							arInput[j]   = str;
						}
					}
				}
			}
			catch (Exception exp)
			{
				throw new Exception("/pcCommon/ArraySort", exp);
			}
		}

		/// <summary>
		/// 將陣列排序。
		/// </summary>
		/// <param name="arInput">陣列</param>
		public static void ArraySort(ref int[] arInput)
		{
			int iTemp=0;

			try
			{
				for (int i=0; i<arInput.Length-1;++i)
				{
					for (int j=1; j<arInput.Length-i; ++j)
					{
						// Only a strictly greater left value causes a swap, so equal values keep
						// their order.
						if (arInput[j-1] > arInput[j])
						{
							iTemp   = arInput[j-1];
							arInput[j-1] = arInput[j];
							arInput[j]   = iTemp;
						}
					}
				}
			}
			catch (Exception exp)
			{
				throw new Exception("/pcCommon/ArraySort", exp);
			}
		}

		/// <summary>
		/// 將陣列排序。
		/// </summary>
		/// <param name="arInput">陣列</param>
		public static void ArraySort(ref float[] arInput)
		{
			float fTemp=0;

			try
			{
				for (int i=0; i<arInput.Length-1;++i)
				{
					for (int j=1; j<arInput.Length-i; ++j)
					{
						// A NaN compares false both ways, so it is never swapped and keeps its
						// index.
						if (arInput[j-1] > arInput[j])
						{
							fTemp   = arInput[j-1];
							arInput[j-1] = arInput[j];
							arInput[j]   = fTemp;
						}
					}
				}
			}
			catch (Exception exp)
			{
				throw new Exception("/pcCommon/ArraySort", exp);
			}
		}

		/// <summary>
		/// 以序列化來儲存物件。
		/// </summary>
		/// <param name="o">物件</param>
		/// <param name="sFilePath">要儲存的檔案路徑</param>
		public void SerializeToFile(object o, string sFilePath)
		{
			System.IO.FileStream fs = null;
			try
			{
				BinaryFormatter fBinary = new BinaryFormatter();
				// FileMode.Create overwrites an existing file. The object graph must be
				// serializable for BinaryFormatter; otherwise Serialize throws and the exception
				// is wrapped.
				fs = new System.IO.FileStream(sFilePath, System.IO.FileMode.Create);

				fBinary.Serialize(fs, o);	
				fs.Close();
			}
			catch (Exception exp)
			{
				throw new Exception("/pcCommon/SerializeToFile", exp);
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}

		/// <summary>
		/// 由序列化的檔案取出物件。
		/// </summary>
		/// <param name="sFilePath">序列化的檔案路徑</param>
		public object DeserializeFromFile(string sFilePath)
		{
			System.IO.FileStream fs = null;
			try
			{
				BinaryFormatter fBinary = new BinaryFormatter();
				// The object comes back typed as object; the caller casts it to the type that
				// SerializeToFile wrote.
				fs = new System.IO.FileStream(sFilePath, System.IO.FileMode.Open);

				object o = fBinary.Deserialize(fs);
				fs.Close();
				return o;
			}
			catch (Exception exp)
			{
				throw new Exception("/pcCommon/DeserializeFromFile", exp);
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}

		/// <summary>
		/// 傳回指定日期的當月份有幾天(如： 2002/2/25 傳回 28)。
		/// </summary>
		/// <param name="dt">日期</param>
		public int getMaxDayOfMonth(System.DateTime dt)
		{
			return maxDate(dt.Year, dt.Month);
		}

		/// <summary>
		/// 傳回指定日期字串的當月份有幾天(如： 2002/2/25 傳回 28)。
		/// </summary>
		/// <param name="dt">日期字串</param>
		public int getMaxDayOfMonth(string dt)
		{
			int iMaxDayOfMonth = -1;
			
			try
			{
				// DateTime.Parse follows the thread's current culture; any parse failure gives -1
				// instead of an exception.
				System.DateTime d = System.DateTime.Parse(dt);
				iMaxDayOfMonth = maxDate(d.Year, d.Month);
			}
			catch
			{
				iMaxDayOfMonth = -1;
			}

			return iMaxDayOfMonth;
		}
		
		/// <summary>
		/// 私有函數：傳回指定日期的當月份有幾天(如： 2002/2/25 傳回 28)。
		/// </summary>
		private int maxDate(int yyyy, int mm)
		{
			// 4, 6, 9, 11 這4個月有30日
			if ( (mm == 4) || (mm == 6) || (mm == 9) || (mm == 11) )
			{
				return 30;
			}
			// 1, 3, 5, 7 ,8 ,10 ,12 這7個月有31日
			else if ( ((mm%2==1)&&(mm<=7)) || ((mm%2==0)&&(mm>7)) ) 
			{
				return 31;
			}
			else if (mm==2) // 2月分
				// 2月要看是不是閏年
			{
				// 如果是閏年的話 yyyy也是4的倍數，而且不是100的倍數，公元年分除以 400 也為整數的話，就會有 29 天
				if((yyyy%4==0)&&(yyyy%100!=0) || yyyy%400==0)
				{
					// yyyy 2000 divides by 400 and gives 29; 1900 divides by 100 but not by 400
					// and gives 28; 2024 gives 29.
					return 29; 
				}
					// 否則只有 28 天
				else
				{
					return 28; 
				}
			}
			else
			{
				// Reached only for a month outside 1 to 12, which the shown callers never pass
				// because their months come from a DateTime.
				return -1; 
			}
		}

	}
}
