namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// The kind of a payment as the commission reckonings read it, from its payment code
    /// (Configs/SoftPaymentConfig.config), and its amount under another name; not sent or read as JSON.
    /// </summary>
    public partial class OrderPaymentDto
    {
        /// <summary>
        /// The amount paid (PayAmount) under the name the commission queue reads it by.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public decimal PayMoney
        {
            get { return PayAmount; }
        }

        /// <summary>
        /// The amount paid (PayAmount) under the name the goods commission reads it by.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public decimal Amount
        {
            get { return PayAmount; }
        }

        /// <summary>
        /// 1 cash (001), 2 WeChat (010), 3 Alipay (020), 4 bank card (004), 5 points (003), 6 any
        /// other way (the application's PayTypeEnum).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int PayType
        {
            get
            {
                switch (PaymentCode)
                {
                    case "001": return 1;
                    case "010": return 2;
                    case "020": return 3;
                    case "004": return 4;
                    case "003": return 5;
                    default: return 6;
                }
            }
        }

        /// <summary>
        /// 1 cash (001), 2 the member's balance (002), 3 points (003), 0 any other way (the
        /// application's PayWayEnum).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int PayWay
        {
            get
            {
                switch (PaymentCode)
                {
                    case "001": return 1;
                    case "002": return 2;
                    case "003": return 3;
                    default: return 0;
                }
            }
        }
    }
}
