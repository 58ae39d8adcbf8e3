/*
 * Holds a shop's shunt settings: ShuntType and ShuntRule as ints, with company, string creator and
 * modifier IDs, and a nullable ModifyTime.
 */
namespace Luck.Garvetra.DTO
{
    public class ShopMerchantCodeShunt
    {
        public string Id { get; set; }

        public string ShopID { get; set; }

        public int ShuntType { get; set; }


        public int ShuntRule { get; set; }


        public long? ModifyTime { get; set; }


        public string ModifyUid { get; set; }

        public string CreateUid { get; set; }

        public long CreateTime { get; set; }

        public int CompID { get; set; }

    }

}
