/*
 * Carries one shunt entry in the MerchantManageID form: shop, shunt and relation IDs, then the
 * merchant's channel, code, terminal and sign key, and its fee values per payment method.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeShuntDetailsPayNewDto
    {

        public string Id { get; set; }

        public string ShopID { get; set; }

        public string MerchantShopShuntID { get; set; }       

        public string MerchantShopRelationID { get; set; }



        public string MerchantManageID { get; set; }

        public string ChannelType { get; set; }

        public string MerchantCode { get; set; }

        /// <summary>
        /// MerchantCodeStr is a second string beside MerchantCode, as in MerchantCodeDto.
        /// </summary>
        public string MerchantCodeStr { get; set; }

        public string TerminalID { get; set; }

        public string SignKey { get; set; }

        public decimal WeChatFee { get; set; }


        public decimal AlipayFee { get; set; }

        public decimal DebitCardFee { get; set; }


        /// <summary>
        /// DebitCardFeeLimit is kept as its own decimal next to DebitCardFee.
        /// </summary>
        public decimal DebitCardFeeLimit { get; set; }


        public decimal CreditCardFee { get; set; }






    }

}
