/*
 * Reads values from an XML file by XPath: the inner text of the first matching node, an attribute
 * of the first matching node, or the list of all matching nodes. Each file-based method loads the
 * whole file into a new XmlDocument with no resolver and evaluates the expression relative to the
 * document element, so a relative path such as "Item" addresses children of the root. The
 * overloads that take a prefix and URI register that namespace so the expression can use prefixed
 * names; without them, unprefixed names match only elements in no namespace. Load and XPath errors
 * are rethrown as RootException tagged with the method name, and the text and attribute readers
 * return null when nothing matches.
 */
using System;
//存取 XML 需要使用的命名空間
using System.Xml;
using System.Xml.XPath;

//讀取 Xml 的類別
namespace Root
{
    public partial class pcXML
    {
        //讀取 XML 內容的資料
        public string ReadInnerText(string sFilePath, string sXPath)
        {
            XmlNode tNode = null;
            try
            {
                //宣告一個新的 XML Document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                //載入指定的 XML 檔案
                xmlDoc.Load(sFilePath);
                //1.10增
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                //選取根節點下符合路徑地資料
                tNode =
                        xmlDoc.DocumentElement.SelectSingleNode(sXPath, nsmgr);

                //釋出記憶體
                xmlDoc = null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadInnerText", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadInnerText", e.Message);
            }
            // Null when nothing matched; otherwise the joined text of the node and all of its
            // descendants.
            return tNode?.InnerText;
        }

        public string ReadInnerText(string sFilePath, string sPrefix, string sURL, string sXPath)
        {
            XmlNode tNode = null;
            try
            {
                //宣告一個新的 XML Document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                //載入指定的 XML 檔案
                xmlDoc.Load(sFilePath);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                // Binds sPrefix to sURL for this query only, so an XPath such as "p:Item" matches
                // Item elements in that namespace even when the file declares it as its default
                // namespace.
                nsmgr.AddNamespace(sPrefix, sURL);

                //選取根節點下符合路徑地資料
                tNode = xmlDoc.DocumentElement.SelectSingleNode(sXPath, nsmgr);
                //釋出記憶體
                xmlDoc = null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadInnerText", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadInnerText", e.Message);
            }
            return tNode?.InnerText;
        }
        //讀取 XML 屬性的資料
        //XML 中傳回的是來自於屬性值
        public string ReadAttriValue(string sFilePath, string sXPath, string sAttriName)
        {
            XmlNode tNode = null;
            try
            {
                //宣告一個新的 XML Document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                //載入指定的 XML 檔案
                xmlDoc.Load(sFilePath);
                //1.10增
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                //選取根節點下符合路徑地資料
                tNode =
                    xmlDoc.DocumentElement.SelectSingleNode(sXPath, nsmgr);
                //釋出記憶體
                xmlDoc = null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadAttriValue", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadAttriValue", e.Message);
            }

            // Null when either the node or the named attribute is missing; the attribute name is
            // matched exactly.
            return tNode?.Attributes.GetNamedItem(sAttriName)?.Value;
        }

        public string ReadAttriValue(string sFilePath, string sPrefix, string sURL, string sXPath, string sAttriName)
        {
            XmlNode tNode = null;
            try
            {
                //宣告一個新的 XML Document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                //載入指定的 XML 檔案
                xmlDoc.Load(sFilePath);
                //1.10增
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                nsmgr.AddNamespace(sPrefix, sURL);
                //選取根節點下符合路徑地資料
                tNode = xmlDoc.DocumentElement.SelectSingleNode(sXPath, nsmgr);
                //釋出記憶體
                xmlDoc = null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadAttriValue", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadAttriValue", e.Message);
            }

            return tNode?.Attributes.GetNamedItem(sAttriName)?.Value;
        }

        //讀取節點的相關資訊
        public XmlNodeList ReadNodes(string sFilePath, string sXPath)
        {
            XmlNodeList tNode = null;
            try
            {
                //宣告一個新的 XML Document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                //載入指定的 XML 檔案
                xmlDoc.Load(sFilePath);
                //1.10增
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                //選取根節點下符合路徑地資料
                tNode = xmlDoc.DocumentElement.SelectNodes(sXPath, nsmgr);
                //釋出記憶體
                xmlDoc = null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadNodes", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadNodes", e.Message);
            }
            // SelectNodes gives an empty list rather than null when nothing matches. The nodes
            // still belong to the loaded document, which stays reachable through them after xmlDoc
            // is cleared.
            return tNode;
        }

        public XmlNodeList ReadNodes(System.Xml.XmlNode xmlNode, string sXPath)
        {
            XmlNodeList tNode = null;
            try
            {
                // The given node is the context and no namespace manager is used, so prefixed
                // names cannot appear in the expression; this suits walking nodes returned by the
                // file-based overloads.
                tNode = xmlNode.SelectNodes(sXPath);
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadNodes", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadNodes", e.Message);
            }
            return tNode;
        }

        public XmlNodeList ReadNodes(string sFilePath, string sPrefix, string sURL, string sXPath)
        {
            XmlNodeList tNode = null;
            try
            {
                //宣告一個新的 XML Document
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                //載入指定的 XML 檔案
                xmlDoc.Load(sFilePath);
                //1.10增
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);

                // Same as the first file overload except that sPrefix is bound to sURL, so the
                // expression can select elements in that namespace.
                nsmgr.AddNamespace(sPrefix, sURL);
                //選取根節點下符合路徑地資料
                tNode = xmlDoc.DocumentElement.SelectNodes(sXPath, nsmgr);
                //釋出記憶體
                xmlDoc = null;
            }
            catch (System.Xml.XPath.XPathException e)
            {
                throw new RootException("XML/ReadNodes", e.Message);
            }
            catch (System.Exception e)
            {
                throw new RootException("XML/ReadNodes", e.Message);
            }
            return tNode;
        }

    }
}
