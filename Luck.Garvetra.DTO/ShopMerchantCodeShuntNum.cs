/*
 * Holds one merchant code of a shop with a UseNum count and ShuntType, carrying the channel,
 * merchant code, terminal and sign key directly.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeShuntNum
    {
        public string Id { get; set; }

        public string ShopID { get; set; }

        public string ShopMerchantCodeID { get; set; }

        public string PayChannelType { get; set; }

        public string PayMerchantCode { get; set; }

        public string PayTerminalID { get; set; }

        public string PaySignKey { get; set; }

        /// <summary>
        /// UseNum is a plain int, and nothing here bounds or changes it.
        /// </summary>
        public int UseNum { get; set; }


        public int ShuntType { get; set; }

        public long CreateTime { get; set; }


        public int CompID { get; set; }

    }

}
