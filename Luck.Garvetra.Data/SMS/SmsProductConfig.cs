/*
 * Builds the SMS product catalogue from an XML document: each item under a product element becomes
 * an SmsProduct, kept in List in document order and in Templates keyed by Id.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data.SMS
{
    public class SmsProductConfig
    {
        private Dictionary<string, SmsProduct> _templates;
        private List<SmsProduct> _list;
        public List<SmsProduct> List
        {
            get { return this._list; }
            set { this._list = value; }
        }
        public Dictionary<string, SmsProduct> Templates
        {
            get { return this._templates; }
            set { this._templates = value; }
        }

        public SmsProductConfig(XmlDocument configXml)
        {
            this._templates = new Dictionary<string, SmsProduct>();
            XmlNodeList xmlNodeList = configXml.SelectNodes("//product/item");
            foreach (XmlNode item in xmlNodeList)
            {
                SmsProduct sMSProduct = new SmsProduct(item);
                // List is created only when the first item is found, so with no matching items it
                // stays null while Templates is empty.
                if (_list == null)
                {
                    _list = new List<SmsProduct>();
                }
                _list.Add(sMSProduct);
                // A repeated Id still goes into List, but only its first occurrence reaches
                // Templates.
                if (!this._templates.ContainsKey(sMSProduct.Id))
                {
                    this._templates.Add(sMSProduct.Id, sMSProduct);
                }
            }
        }
    }
}
