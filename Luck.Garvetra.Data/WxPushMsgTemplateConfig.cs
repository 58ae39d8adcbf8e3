/*
 * Loads push-message templates from the first Template element in the document into a list of
 * WxPushMsgTemplateConfigData. Each element child of Template becomes one entry, whose eight
 * settings are read from the text of its child elements, not from attributes. The data class also
 * has a constructor that reads the same names as attributes, but the config loader does not call
 * it.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class WxPushMsgTemplateConfigData
    {
        private string _TempId;
        private string _TempKey;
        private string _TempName;
        private string _ReplyMsg;
        private string _Industry;
        private int _State;
        private string _HeadColor;
        private string _TextColor;

        public string TempId
        {
            get { return _TempId; }
            set { _TempId = value; }
        }

        public string TempKey
        {
            get { return _TempKey; }
            set { _TempKey = value; }
        }

        public string TempName
        {
            get { return _TempName; }
            set { _TempName = value; }
        }

        public string ReplyMsg
        {
            get { return _ReplyMsg; }
            set { _ReplyMsg = value; }
        }

        public string Industry
        {
            get { return _Industry; }
            set { _Industry = value; }
        }
        public int State
        {
            get { return _State; }
            set { _State = value; }
        }

        public string HeadColor
        {
            get { return _HeadColor; }
            set { _HeadColor = value; }
        }

        public string TextColor
        {
            get { return _TextColor; }
            set { _TextColor = value; }
        }

        public WxPushMsgTemplateConfigData() : base() { }

        /// <summary>
        /// Attribute-based alternative. A null node leaves the strings null and State 0. Otherwise
        /// all eight attributes must exist, and State must be an integer.
        /// </summary>
        public WxPushMsgTemplateConfigData(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                _TempId = processNode.Attributes["TempId"].Value;
                _TempKey = processNode.Attributes["TempKey"].Value;
                _TempName = processNode.Attributes["TempName"].Value;
                _ReplyMsg = processNode.Attributes["ReplyMsg"].Value;
                _Industry = processNode.Attributes["Industry"].Value;
                _State = int.Parse(processNode.Attributes["State"].Value);
                _HeadColor = processNode.Attributes["HeadColor"].Value;
                _TextColor = processNode.Attributes["TextColor"].Value;
            }
        }

    }
    public class WxPushMsgTemplateConfig
    {
        /// <summary>
        /// The same list as WxPushMsg, since both properties read and write this one value.
        /// </summary>
        public List<WxPushMsgTemplateConfigData> _wxpushmsg { get; set; }
        public List<WxPushMsgTemplateConfigData> WxPushMsg
        {
            get { return _wxpushmsg; }
            set { _wxpushmsg = value; }
        }

        public WxPushMsgTemplateConfig(XmlDocument configXml)
        {
            _wxpushmsg = new List<WxPushMsgTemplateConfigData>();

            // Takes the first Template element anywhere in the document. If there is none, this is
            // null and the loop below throws on ChildNodes.
            XmlNode processNodes = configXml.SelectSingleNode("//Template");

            // Every child element of Template is taken as a template. Each must hold all eight child
            // elements, or SelectSingleNode returns null and the read throws.
            foreach (XmlNode processNode in processNodes.ChildNodes)
            {
                // Skips comments and other non-element children, so only template elements are
                // parsed.
                if (processNode.NodeType != XmlNodeType.Element)
                    continue;

                WxPushMsgTemplateConfigData template = new WxPushMsgTemplateConfigData();

                template.TempId = processNode.SelectSingleNode("TempId").InnerText;
                template.TempKey = processNode.SelectSingleNode("TempKey").InnerText;
                template.TempName = processNode.SelectSingleNode("TempName").InnerText;
                template.ReplyMsg = processNode.SelectSingleNode("ReplyMsg").InnerText;
                template.Industry = processNode.SelectSingleNode("Industry").InnerText;
                template.HeadColor = processNode.SelectSingleNode("HeadColor").InnerText;
                template.TextColor = processNode.SelectSingleNode("TextColor").InnerText;
                // The State text must be a whole number from 0 to 255. Convert.ToByte throws on
                // anything else (for example, "256" overflows), and the byte is widened into the
                // int property.
                template.State = System.Convert.ToByte(processNode.SelectSingleNode("State").InnerText);

                // Entries keep document order, and repeated TempId or TempKey values are not
                // checked.
                _wxpushmsg.Add(template);

            }

        }
    }
}
