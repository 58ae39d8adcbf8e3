/*
 * Holds a UseNum count per shop and MerchantManageID, copying the merchant's channel, code,
 * terminal, sign key and per-method fees onto the same row.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeShuntNumNew
    {
               
        public string Id { get; set; }

        public string MerchantManageID { get; set; }

        public string ChannelType { get; set; }

        public string MerchantCode { get; set; }

        public string TerminalID { get; set; }

        public string SignKey { get; set; }

        public decimal WeChatFee { get; set; }


        public decimal AlipayFee { get; set; }

        public decimal DebitCardFee { get; set; }


        public decimal DebitCardFeeLimit { get; set; }


        public decimal CreditCardFee { get; set; }


        public string ShopID { get; set; }


        /// <summary>
        /// UseNum and ShuntType match ShopMerchantCodeShuntNum, but here the merchant is referenced
        /// by MerchantManageID rather than ShopMerchantCodeID.
        /// </summary>
        public int UseNum { get; set; }


        public int ShuntType { get; set; }


        public long CreateTime { get; set; }


        public int CompID { get; set; }


    }

}
