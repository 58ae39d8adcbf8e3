/*
 * Carries the merchant code details for one shunt entry of a shop: shunt and merchant code IDs,
 * channel type, merchant code, terminal and sign key.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeShuntDetailsPayDto
    {

        public string ShopID { get; set; }
        public string ShopMerchantCodeShuntID { get; set; }

        public string ShopMerchantCodeID { get; set; }

        public string PayChannelType { get; set; }

        public string PayMerchantCode { get; set; }

        public string PayTerminalID { get; set; }

        public string PaySignKey { get; set; }
    }

}
