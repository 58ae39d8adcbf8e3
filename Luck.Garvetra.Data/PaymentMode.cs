/*
 * Loads payment methods from paymentService/payments into a list, one PaymentMode per payment
 * element. It keeps the first entry for each code and skips later duplicates.
 */
using System.Linq;
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class PaymentMode
    {
        private string _code;

        private string _name;

        private string _icon;

        private int _sort;

        public string code
        {
            get { return _code; }
            set {  _code = value; }
        }

        public string name
        {
            get { return _name; }
            set {  _name = value; }
        }

        public string icon
        {
            get { return _icon; }
            set {  _icon = value; }
        }

        public int sort
        {
            get { return _sort; }
            set {  _sort = value; }
        }

        public PaymentMode() : base() { }

        /// <summary>
        /// A null node leaves the defaults. Otherwise code, name, icon and sort must be present,
        /// and sort must be an integer, or the read throws.
        /// </summary>
        public PaymentMode(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                _code = processNode.Attributes["code"].Value;
                _name = processNode.Attributes["name"].Value;
                _icon = processNode.Attributes["icon"].Value;
                _sort = int.Parse(processNode.Attributes["sort"].Value); 
            }
        }
    }

    public class SoftPaymentConfig
    {
        /// <summary>
        /// Kept in document order. sort is stored on each entry, but the list is not reordered by
        /// it.
        /// </summary>
        private System.Collections.Generic.List<PaymentMode> _payments;

        public System.Collections.Generic.List<PaymentMode> Payments
        {
            get { return _payments; }
            set {  _payments = value; }
        }

        public SoftPaymentConfig(XmlDocument configXml)
        {
            _payments = new System.Collections.Generic.List<PaymentMode>();

            XmlNodeList processNodes = configXml.SelectNodes("//paymentService/payments/payment");
            foreach (XmlNode processNode in processNodes)
            {
                PaymentMode template = new PaymentMode(processNode);
                // Compares code by ordinal equality: the first payment with a given code wins,
                // even if a later one differs in name, icon or sort.
                if (!_payments.Any(p => p.code == template.code))
                {
                    _payments.Add(template);
                }
            }
        }
    }
}
