/*
 * Holds one SMS product entry as five string fields, filled either through the setters or from the
 * attributes of an XML node; price, quantity and single price stay as text and are never parsed
 * here.
 */
using System.Xml;

namespace Luck.Garvetra.Data.SMS
{
    public class SmsProduct
    {
        /// <summary>
        /// 编号
        /// </summary>
        private string _id;

        private string _name;

        private string _price;

        private string _quanity;

        private string _singleprice;

        /// <summary>
        /// 编号
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }


        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public string Quanity
        {
            get { return _quanity; }
            set { _quanity = value; }
        }

        public string SinglePrice
        {
            get { return _singleprice; }
            set { _singleprice = value; }
        }

        public SmsProduct()
        {

        }

        /// <summary>
        /// Copies the id, name, price, quanity and singleprice attributes; a null node leaves every
        /// field null, and a node lacking any of these attributes throws NullReferenceException
        /// because the attribute indexer returns null.
        /// </summary>
        public SmsProduct(XmlNode xmlnode)
            : this()
        {
            if (xmlnode != null)
            {
                this._id = xmlnode.Attributes["id"].Value;
                this._name = xmlnode.Attributes["name"].Value;
                this._price = xmlnode.Attributes["price"].Value;
                this._quanity = xmlnode.Attributes["quanity"].Value;
                this._singleprice = xmlnode.Attributes["singleprice"].Value;
            }
        }
    }
}
