/*
 * Links a shop to a merchant through MerchantManageID instead of holding the channel, code,
 * terminal and sign key as ShopMerchantCode does. It uses int user IDs and non-nullable times.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeNew
    {

        public string Id { get; set; }

        public string ShopID { get; set; }

        public string MerchantManageID { get; set; }

        public int IsDefault { get; set; }

        public int CompID { get; set; }


        public int IsDelete { get; set; }

        public int CreateUid { get; set; }

        public long CreateTime { get; set; }

        public long ModifyTime { get; set; }


        public int ModifyUid { get; set; }

        public long DeleteTime { get; set; }

        public int DeleteUid { get; set; }



    }
}
