/*
 * Holds a shop's shunt settings with int user IDs and a non-nullable ModifyTime, unlike
 * ShopMerchantCodeShunt, which keeps them as strings and nullable.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeShuntNew
    {

        public string Id { get; set; }

        public string ShopID { get; set; }

        public int ShuntType { get; set; }


        public int ShuntRule { get; set; }


        public int CompID { get; set; }

        public int CreateUid { get; set; }

        public long CreateTime { get; set; }

        public long ModifyTime { get; set; }


        public int ModifyUid { get; set; }


    }

}
