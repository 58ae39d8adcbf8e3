/*
 * Reads every template node under templateService/templates into a dictionary of SysSMSTemplate
 * keyed by Code, filled once in the constructor.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class SMSTemplateConfig
    {
        private Dictionary<string, SysSMSTemplate> _templates;
        public Dictionary<string, SysSMSTemplate> Templates
        {
            get { return this._templates; }
            set { this._templates = value; }
        }
        public SMSTemplateConfig(XmlDocument configXml)
        {
            this._templates = new Dictionary<string, SysSMSTemplate>();
            XmlNodeList xmlNodeList = configXml.SelectNodes("//templateService/templates/template");
            foreach (XmlNode item in xmlNodeList)
            {
                SysSMSTemplate sMSTemplate = new SysSMSTemplate(item);
                // A Code seen again is skipped, so the earliest node is kept; a document with no
                // templates gives an empty dictionary rather than null.
                if (!this._templates.ContainsKey(sMSTemplate.Code))
                {
                    this._templates.Add(sMSTemplate.Code, sMSTemplate);
                }
            }
        }

    }
}
