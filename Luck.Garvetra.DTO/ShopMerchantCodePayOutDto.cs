/*
 * Carries a status and msg together with the merchant code details for a shop payment: shunt type,
 * merchant code source, related record IDs, channel, terminal, sign key, merchant code and
 * instalment settings.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodePayOutDto
    {
        public int status { get; set; }

        public string msg { get; set; }

        public int ShuntType { get; set; }

        public int MerchantCodeSource { get; set; }

        public string MerchantShopRelationID { get; set; }

        public string MerchantShopShuntDetailID { get; set; }

        public string ShopMerchantCodeID { get; set; }

        public string MerShuntNumID { get; set; }

        public string PayChannelType { get; set; }

        public string PayTerminalID { get; set; }

        public string PaySignKey { get; set; }

        public string PayMerchantCode { get; set; }

        public int IsNewMerchant { get; set; }

        public int IsEnablePayFenQi { get; set; }

        /// <summary>
        /// FenQiNum is a string, while IsEnablePayFenQi and IsNewMerchant are int flags.
        /// </summary>
        public string FenQiNum { get; set; }
    }
}
