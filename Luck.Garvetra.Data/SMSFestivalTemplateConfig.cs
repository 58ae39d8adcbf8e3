/*
 * Loads festival SMS texts into a dictionary keyed by the code attribute of each templates element
 * under templateService. Each key maps to the value attributes of that element's children, kept in
 * document order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class SMSFestivalTemplate
    {
        private string _content;

        public string Content
        {
            get { return _content; }
            set { _content = value;}
        }

        public SMSFestivalTemplate() : base() { }

        /// <summary>
        /// A null node leaves Content null. Otherwise the node must carry a value attribute.
        /// </summary>
        public SMSFestivalTemplate(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                _content = processNode.Attributes["value"].Value;
            }
        }
    }

    public class SMSFestivalTemplateConfig
    {
        private Dictionary<string, List<SMSFestivalTemplate>> _templates;

        public Dictionary<string, List<SMSFestivalTemplate>> Templates
        {
            get { return _templates; }
            set { _templates = value; }
        }

        public SMSFestivalTemplateConfig(XmlDocument configXml)
        {
            _templates = new Dictionary<string, List<SMSFestivalTemplate>>();

            XmlNodeList processNodes = configXml.SelectNodes("//templateService/templates");

            foreach (XmlNode processNode in processNodes)
            {
                List<SMSFestivalTemplate> list = new List<SMSFestivalTemplate>();
                // Children are not filtered by node type, so a comment inside templates reaches
                // the constructor and fails on the missing attribute.
                foreach (XmlNode item in processNode.ChildNodes)
                {
                    SMSFestivalTemplate PendingState = new SMSFestivalTemplate(item);
                    list.Add(PendingState);
                }
                // Duplicate codes keep the earlier list. A templates element without a code
                // attribute throws here.
                if (!_templates.ContainsKey(processNode.Attributes["code"].Value))
                {
                    _templates.Add(processNode.Attributes["code"].Value, list);
                }
            }
        }

    }
}
