/*
 * Base class for XML tables. It loads a TextAsset from Resources under data/, takes the ROWDATA
 * root and passes each ROW child to DataToMyClass, which subclasses override to store the row.
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityFramework
{
    public class DataBasicXml
    {
        public string PathURL = "";//网页下载 配置地址
        public DataBasicXml()
        {

        }
        public void GetXmlFromPath(string xmlpath)
        {
            this.LoadAndGetXml(xmlpath);
        }
        private void LoadAndGetXml(string xmlpath)
        {
            //读取XML文件

            string data = string.Empty;
            XmlDocument xml = new XmlDocument();

            UnityEngine.Object uo = Resources.Load("data/" + xmlpath, typeof(TextAsset));
            // A missing resource returns silently, so no rows are delivered.
            if (uo == null) return;
            data = uo.ToString();

            xml.LoadXml(data);
            this.GetXmlNade(xml);
        }

        private void GetXmlNade(XmlDocument xml)
        {
            // A document without a ROWDATA root makes root null, and the next line then throws.
            // Children with any other name are skipped.
            XmlNode root = xml.SelectSingleNode("ROWDATA");
            XmlNodeList list = root.ChildNodes;
            for (int i = 0; i < list.Count; i++)
            {
                XmlNode tmpXml = list[i];
                if (tmpXml.Name == "ROW")
                {
                    this.DataToMyClass(tmpXml);
                }
            }
        }
        protected virtual void DataToMyClass(XmlNode childxml)
        {
        }
    }
}
