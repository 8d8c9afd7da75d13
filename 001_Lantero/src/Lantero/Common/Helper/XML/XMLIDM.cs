/*
 * Edits an XML file at Path with XmlDocument: each operation reloads the whole file through
 * LoadXml, changes nodes in memory and saves the document back to the same path. A change lasts
 * beyond a call only by being saved, since xmlDoc is replaced on every load.
 */
using System.Xml;

namespace Lantero.Common.Helper.XML
{
    /// <summary>
    /// XML节点的增加、修改、删除与显示
    /// </summary>
    public class XMLIDM
    {
        /// <summary>
        /// Replaced on each LoadXml call, so it only holds the document of the current operation.
        /// </summary>
        private XmlDocument xmlDoc;
        private string Path;

        private void LoadXml()
        {
            xmlDoc = new XmlDocument(); //建立xml对象
            xmlDoc.Load(Path);          //加载xml
        }

        /// <summary>
        /// Addnode function 增加节点
        /// </summary>
        private void AddElement()
        {
            LoadXml();
            // Matches the root element only when it is named user; otherwise s1 is null and
            // AppendChild below throws NullReferenceException.
            XmlNode s1 = xmlDoc.SelectSingleNode("user");//选择指定的节点
            XmlElement s2 = xmlDoc.CreateElement("person");// 创造新的节点
            // Adds a fixed sample person with pass and Address children; no value comes from the
            // caller.
            s2.SetAttribute("name", "示例用户"); //设置节点的属性
            s2.SetAttribute("sex", "女");
            s2.SetAttribute("age", "25");

            XmlElement s3;
            s3 = xmlDoc.CreateElement("pass");
            s3.InnerText = "123";
            s2.AppendChild(s3);


            XmlElement s5;
            s5 = xmlDoc.CreateElement("Address");
            s5.InnerText = "昆明";
            s2.AppendChild(s5);

            s1.AppendChild(s2);
            xmlDoc.Save(Path);//保存
        }

        /// <summary>
        /// //Updatenode function 更改节点
        /// </summary>
        /// <param name="SelectSingleNode">要更改的节点</param>
        /// <param name="UpdatelName">属性名</param>
        /// <param name="UpdateString">属性值</param>
        /// <param name="OldString">更改值</param>
        private void UpdateElement(string SelectSingleNode, string UpdatelName, string UpdateString, string OldString)
        {
            LoadXml();
            XmlNodeList xmlNodeList;
            // Each child of the selected node is cast to XmlElement, so a comment or text child
            // there throws InvalidCastException.
            xmlNodeList = xmlDoc.SelectSingleNode(SelectSingleNode).ChildNodes;
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                XmlElement xmlElement = (XmlElement)xmlNode;
                // Only the first child whose UpdatelName attribute equals UpdateString is changed:
                // the attribute gets OldString and its first pass child gets a fixed text.
                if (xmlElement.GetAttribute(UpdatelName) == UpdateString)
                {
                    xmlElement.SetAttribute(UpdatelName, OldString);
                    XmlNodeList xmlNodeList1 = xmlElement.ChildNodes;
                    foreach (XmlNode Node1 in xmlNodeList1)
                    {
                        XmlElement xmlElement1 = (XmlElement)Node1;

                        if (xmlElement1.Name == "pass")
                        {
                            xmlElement1.InnerText = "66666";
                            break;
                        }

                    }
                    break;
                }
            }
            xmlDoc.Save(Path);
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="SelectSingleNode">要删除节点的父节点</param>
        /// <param name="DelName">属性名</param>
        /// <param name="DelString">属性值</param>
        private void deleteNode(string SelectSingleNode, string DelName, string DelString)
        {
            LoadXml();
            XmlNodeList xmlNodeList;
            xmlNodeList = xmlDoc.SelectSingleNode(SelectSingleNode).ChildNodes;
            foreach (XmlNode xmlNode in xmlNodeList)
            {
                XmlElement xmlElement = (XmlElement)xmlNode;
                if (xmlElement.GetAttribute(DelName) == DelString)
                {
                    // RemoveAll strips the matched element's attributes and children but leaves
                    // the empty element in the document; only the first match is affected.
                    xmlElement.RemoveAll();
                    break;
                }
            }
            xmlDoc.Save(Path);
        }
        /// <summary>
        /// 显示节点
        /// </summary>
        /// <param name="SelectSingleNode">查询的节点</param>
        private void showIt(string SelectSingleNode)
        {
            LoadXml();
            XmlNode xn = xmlDoc.SelectSingleNode(SelectSingleNode);
            XmlNodeList xnl = xn.ChildNodes;
            foreach (XmlNode xnf in xnl)
            {
                XmlElement xe = (XmlElement)xnf;
            }

        }
    }
}
