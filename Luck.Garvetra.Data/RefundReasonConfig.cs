/*
 * Reads refund reasons from reasonService/reasons into a list of code/value pairs. Any reason
 * whose code was already seen is dropped, so the first occurrence wins.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Luck.Garvetra.Data
{
    public class RefundReasonConfig
    {
        private List<RefundReasonModel> _refundreason;
        public List<RefundReasonModel> Refundreason
        {
            get { return _refundreason; }
            set { _refundreason = value; }
        }
        public RefundReasonConfig(XmlDocument configXml)
        {
            _refundreason = new List<RefundReasonModel>();
            XmlNodeList processNode = configXml.SelectNodes("//reasonService/reasons/reason");
            foreach (XmlNode node in processNode)
            {
                RefundReasonModel template = new RefundReasonModel(node);
                // Checks only codes, so two reasons with different codes but the same text are
                // both kept.
                if (!_refundreason.Any(p => p.code == template.code))
                {
                    Refundreason.Add(template);
                }
            }
        }
    }

    public class RefundReasonModel
    {
        /// <summary>
        /// These private auto-properties act as the backing store for the public code and value
        /// properties below.
        /// </summary>
        private string _code { get; set; }
        private string _value { get; set; }
        public string code
        {
            get { return _code; }
            set { _code = value; }
        }
        public string value
        {
            get { return _value; }
            set { _value = value; }
        }
        public RefundReasonModel() : base() { }
        /// <summary>
        /// When a node is given, both the code and value attributes are required. A null node
        /// leaves both null.
        /// </summary>
        public RefundReasonModel(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                code = processNode.Attributes["code"].Value;
                value = processNode.Attributes["value"].Value;
            }
        }
    }
}
