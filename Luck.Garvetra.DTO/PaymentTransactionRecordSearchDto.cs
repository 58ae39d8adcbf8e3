/*
 * Holds the filters for a payment transaction search: a long time range, an amount range as
 * strings, payment type, shop, state, and dataLimitShopIdList as one string.
 */
namespace Luck.Garvetra.DTO
{
    public class PaymentTransactionRecordSearchDto
    {
        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public string StartAmount { get; set; }

        public string EndAmount { get; set; }

        public string PayType { get; set; }

        public string ShopID { get; set; }

        public string PayState { get; set; }


        public string dataLimitShopIdList { get; set; }
    }
}
