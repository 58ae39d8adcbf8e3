/*
 * Loads translated UI texts and error messages from the Lan folder into two static dictionaries
 * keyed by language, then answers lookups through T and E. Init must run before either lookup,
 * because both index the language dictionary directly. Text files are *.xml, one per language,
 * named by the part before the first dot. Error files are *.config parsed by ErrorCodeConfig,
 * whose Type gives the language. For both kinds the first file seen for a language wins, and a
 * second Init call adds only languages not yet present.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Luck.Garvetra.Data;
using System.IO;
using System.Web;

namespace Luck.Garvetra.Core
{
    public class I18n
    {
        /// <summary>
        /// 各语言的文本配置
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> dataConfig = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// 各语言的错误码配置
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> errorConfig = new Dictionary<string, Dictionary<string, string>>();


        /// <summary>
        /// 加载配置文件
        /// </summary>
        public static void Init()
        {
            string folder = string.Empty;
            try
            {
                // Reading HttpRuntime.AppDomainAppPath inside a try lets the same code run outside
                // a web host, falling back to the base directory when the read throws.
                folder = HttpRuntime.AppDomainAppPath + @"Lan\";
            }
            catch
            {
                folder = System.AppDomain.CurrentDomain.BaseDirectory + @"\Lan\";
            }
            foreach (string f in Directory.GetFiles(folder, "*.xml"))
            {

                // "zh_CN.xml" gives the key "zh_CN"; LoadOneXml rebuilds the path from that key,
                // so a file such as "zh_CN.bak.xml" also maps to "zh_CN" and rereads zh_CN.xml.
                string type = Path.GetFileName(f).Split('.')[0];
                if (!dataConfig.ContainsKey(type))
                {
                    dataConfig.Add(type, LoadOneXml(type));
                }
            }
            //Error
            foreach (string f in Directory.GetFiles(folder, "*.config"))
            {
                if (File.Exists(f))
                {
                    System.Xml.XmlDocument apiDoc = new XmlDocument();
                    apiDoc.Load(f);
                    ErrorCodeConfig config = new ErrorCodeConfig(apiDoc);
                    if (!errorConfig.ContainsKey(config.Type))
                    {
                        errorConfig.Add(config.Type, config.Errors);
                    }
                }
            }
        }

        public static Dictionary<string, string> LoadOneXml(string key)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string config_main = string.Empty;
            try
            {
                config_main = HttpRuntime.AppDomainAppPath + @"Lan\" + key + ".xml";
            }
            catch
            {
                config_main = System.AppDomain.CurrentDomain.BaseDirectory + @"\Lan\" + key + ".xml";
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(config_main);
            foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
            {
                SetXml(node, dic);
            }
            return dic;
        }

        /// <summary>
        /// Walks the tree recursively into one flat dictionary. Only leaf nodes that carry both k
        /// and v attributes add an entry, so an element with children, even a single text child,
        /// contributes only through its descendants. Comments and text nodes are skipped, and a key
        /// repeated anywhere in the file throws.
        /// </summary>
        public static void SetXml(System.Xml.XmlNode element, Dictionary<string, string> dic)
        {
            if (element.ChildNodes.Count == 0)
            {
                if (element.NodeType == XmlNodeType.Comment || element.Attributes == null) { return; }
                XmlAttribute xmlAttrKey = element.Attributes["k"];
                XmlAttribute xmlAttrValue = element.Attributes["v"];
                if (xmlAttrKey != null && xmlAttrValue != null)
                {
                    if (dic.ContainsKey(xmlAttrKey.InnerText))
                    {
                        throw new Exception("重复的键：" + xmlAttrKey.InnerText);
                    }
                    dic.Add(xmlAttrKey.InnerText, xmlAttrValue.InnerText);
                }
            }
            else
            {
                foreach (System.Xml.XmlNode node in element.ChildNodes)
                {
                    SetXml(node, dic);
                }
            }
        }

        /// <summary>
        /// The language the texts are read in: zh_CN, the default of T and E (the program ships that one alone).
        /// </summary>
        public static string GetLanguage()
        {
            return "zh_CN";
        }

        public static string T(string key, string lan = "zh_CN")
        {
            if (string.IsNullOrEmpty(key)) { return ""; }
            // An unknown language throws KeyNotFoundException, and an unknown key returns the key
            // itself, so T("请选择") yields "请选择" when no entry exists.
            Dictionary<string, string> dic = dataConfig[lan];
            string value = "";
            if (dic.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }

        public static string E(string key, string lan = "zh_CN")
        {
            if (string.IsNullOrEmpty(key)) { return ""; }
            // Same fallback as T, but looked up in the error-code dictionaries filled from the
            // *.config files.
            Dictionary<string, string> dic = errorConfig[lan];
            string value = "";
            if (dic.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }

    }
}
