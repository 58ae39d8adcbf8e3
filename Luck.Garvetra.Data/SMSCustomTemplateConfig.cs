/*
 * Groups SMS template texts by code. Every templates element under templateService becomes one
 * dictionary entry: the key is its code attribute, and the value lists the value attribute of each
 * child node in document order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class SMSCustomTemplate
    {
        private string _content;

        public string Content
        {
            get { return _content; }
            set { _content = value;}
        }

        public SMSCustomTemplate() : base() { }

        public SMSCustomTemplate(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                _content = processNode.Attributes["value"].Value;
            }
        }
    }

    public class SMSCustomTemplateConfig
    {
        private Dictionary<string, List<SMSCustomTemplate>> _templates;

        public Dictionary<string, List<SMSCustomTemplate>> Templates
        {
            get { return _templates; }
            set { _templates = value; }
        }

        public SMSCustomTemplateConfig(XmlDocument configXml)
        {
            _templates = new Dictionary<string, List<SMSCustomTemplate>>();

            XmlNodeList processNodes = configXml.SelectNodes("//templateService/templates");

            foreach (XmlNode processNode in processNodes)
            {
                List<SMSCustomTemplate> list = new List<SMSCustomTemplate>();
                // Every child node is read, not just elements, so every child must carry a value
                // attribute. A comment or text node has no attributes, and the read throws.
                foreach (XmlNode item in processNode.ChildNodes)
                {
                    SMSCustomTemplate PendingState = new SMSCustomTemplate(item);
                    list.Add(PendingState);
                }
                // When a code repeats, the first group is kept and the later list is discarded.
                if (!_templates.ContainsKey(processNode.Attributes["code"].Value))
                {
                    _templates.Add(processNode.Attributes["code"].Value, list);
                }
            }
        }

    }
}
