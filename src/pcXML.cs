/*
 * Writes a list of values as a flat XML file, with one child element per item under a single root,
 * and reads the text of every text node in a file back as a string array. Both writers encode the
 * file as UTF-16 and return false without creating a file when the list is null or empty. The
 * reader returns null when it finds no text. The class is partial; its other part holds the XPath
 * readers.
 */
using System;
//存取 XML 需要使用的命名空間
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Text;

//功能：對 XML 進行常用的操作
//備註：
//   常用的 XPath 函式
//      1. last() 取得本回合最後一個節點。例:persons/person[last()] 
//      2. position() 取得節點名稱位置。例:persons/person[position()>2]
//   軸定位語言 
//   child:: 資料子節點 descendant:: 索引資料子節點 parent:: 父節點 
//   ancestor:: 祖先節點 following-sibling:: 索引資料節點
namespace Root
{
    //將資料寫入 XML 的類別
    public partial class pcXML
    {
        public pcXML()
        {
        }

        //將資料丟入傳出的 XML 檔中
        //資料格式如下:
        //<StartElem>
        //   <ElemString> this is a test  </ElemString>
        //</StartElem>
        public static bool SimpleXMLWrite(System.Collections.ArrayList arData, string sStartElem, string sElemString,
            string sPath)
        {
            //檢查是否存在要夾帶參數的資料集合
            if (arData != null)
            {
                //檢查是集合變數中是否有參數存在
                if (arData.Count > 0)
                {
                    //產生 XML
                    //產生一個新的 XmlTextWriter 變數
                    //指名文件路徑與取 Unicode 做為該 XML 的編碼方式
                    XmlTextWriter xmlTxtWrt = null;
                    try
                    {
                        // Encoding.Unicode writes UTF-16, and a file already at sPath is
                        // overwritten.
                        xmlTxtWrt =
                            new XmlTextWriter(sPath, System.Text.Encoding.Unicode);

                        //產生起始文件讓 XML 由此開始
                        xmlTxtWrt.WriteStartDocument(true);
                        //寫入最上層參數
                        xmlTxtWrt.WriteStartElement(sStartElem);
                        //寫入附帶參數
                        for (int i = 0; i < arData.Count; i++)
                        {
                            // Each item is written in list order through its ToString as
                            // <sElemString>value</sElemString>.
                            xmlTxtWrt.WriteElementString(sElemString, arData[i].ToString());
                        }

                        //關閉最上層參數
                        xmlTxtWrt.WriteEndElement();
                        //產生 XML 的結束
                        xmlTxtWrt.WriteEndDocument();
                        //由系統關閉資料寫入動作
                        xmlTxtWrt.Close();
                        //傳回結果
                        return true;
                    }
                    catch (System.Exception e)
                    {
                        // The original exception is rethrown unwrapped; the finally block still
                        // closes the writer.
                        throw (e);
                    }
                    finally
                    {
                        // Closes the writer when an exception left it open; on success it was
                        // already closed above.
                        if (xmlTxtWrt != null)
                        {
                            xmlTxtWrt.Close();
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Works like the overload above but with fixed names, root "Element" and items "Item", and
        /// a declaration marked standalone="no" instead of "yes".
        /// </summary>
        public static bool SimpleXMLWrite(System.Collections.ArrayList arData, string sPath)
        {
            //檢查是否存在要夾帶參數的資料集合
            if (arData != null)
            {
                //檢查是集合變數中是否有參數存在
                if (arData.Count > 0)
                {
                    //產生 XML
                    //產生一個新的 XmlTextWriter 變數
                    //指名文件路徑與取 Unicode 做為該 XML 的編碼方式
                    XmlTextWriter xmlTxtWrt = null;
                    try
                    {
                        xmlTxtWrt =
                            new XmlTextWriter(sPath, System.Text.Encoding.Unicode);

                        //產生起始文件讓 XML 由此開始
                        xmlTxtWrt.WriteStartDocument(false);
                        //寫入最上層參數
                        xmlTxtWrt.WriteStartElement("Element");
                        //寫入附帶參數
                        for (int i = 0; i < arData.Count; i++)
                        {
                            xmlTxtWrt.WriteElementString("Item", arData[i].ToString());
                        }

                        //關閉最上層參數
                        xmlTxtWrt.WriteEndElement();
                        //產生 XML 的結束
                        xmlTxtWrt.WriteEndDocument();
                        //由系統關閉資料寫入動作
                        xmlTxtWrt.Close();
                        //傳回結果
                        return true;
                    }
                    catch (System.Exception e)
                    {
                        throw (e);
                    }
                    finally
                    {
                        if (xmlTxtWrt != null)
                        {
                            xmlTxtWrt.Close();
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        //讀取 XML 的資料出來
        public static string[] SimpleXMLReader(string sPath)
        {
            XmlTextReader tr = null;
            try
            {
                tr = new XmlTextReader(sPath);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                tr.XmlResolver = null;
                ArrayList arValue = new ArrayList();
                //處理讀取檔案的過程
                while (tr.Read())
                {
                    // Only Text nodes are collected, in document order, so CDATA and whitespace
                    // nodes are skipped. An item written as an empty string leaves no text node
                    // and is therefore not returned.
                    if (tr.NodeType == XmlNodeType.Text)
                    {
                        arValue.Add(tr.Value);
                    }
                }

                if (arValue.Count > 0)
                {
                    return ((string[])arValue.ToArray(typeof(string)));
                }
                else
                {
                    return null;
                }
            }
            catch (System.Exception e)
            {
                // Open and parse failures are wrapped in a RootException that keeps only the
                // original message.
                throw new RootException("/pcXML/SimpleXMLReader", e.Message);
            }
            finally
            {
                if (tr != null)
                {
                    tr.Close();
                }
            }
        }
    }
}
