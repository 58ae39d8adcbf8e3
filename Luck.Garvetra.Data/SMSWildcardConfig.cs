/*
 * Reads the SMS placeholders under wildcardService/wildcards into a dictionary of SysSMSWildcard
 * keyed by Code, filled once in the constructor.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class SMSWildcardConfig
    {
        private Dictionary<string, SysSMSWildcard> _wildcards;
        public Dictionary<string, SysSMSWildcard> Wildcards
        {
            get { return this._wildcards; }
            set { this._wildcards = value; }
        }
        public SMSWildcardConfig(XmlDocument configXml)
        {
            this._wildcards = new Dictionary<string, SysSMSWildcard>();
            XmlNodeList xmlNodeList = configXml.SelectNodes("//wildcardService/wildcards/wildcard");
            foreach (XmlNode item in xmlNodeList)
            {
                SysSMSWildcard sMSWildcard = new SysSMSWildcard(item);
                // Duplicate codes keep the first node, and no matching nodes leaves Wildcards
                // empty rather than null.
                if (!this._wildcards.ContainsKey(sMSWildcard.Code))
                {
                    this._wildcards.Add(sMSWildcard.Code, sMSWildcard);
                }
            }
        }
    }
}
