/*
 * Holds one shop's payment merchant code: channel type, merchant code, terminal and sign key, an
 * IsDefault flag, and soft-delete and audit fields.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCode
    {
        public string Id { get; set; }

        public string ShopID { get; set; }

        public string PayChannelType { get; set; }

        public string PayMerchantCode { get; set; }

        public string PayTerminalID { get; set; }

        public string PaySignKey { get; set; }

        public int IsDefault { get; set; }

        public int IsDelete { get; set; }

        /// <summary>
        /// ModifyTime and DeleteTime are nullable, unlike CreateTime, and the user IDs here are
        /// strings rather than ints.
        /// </summary>
        public long? ModifyTime { get; set; }

        public string ModifyUid { get; set; }

        public long? DeleteTime { get; set; }

        public string DeleteUid { get; set; }

        public string CreateUid { get; set; }

        public long CreateTime { get; set; }

        public int CompID { get; set; }
    }

}
