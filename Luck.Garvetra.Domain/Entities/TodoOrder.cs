/*
 * Holds one pending online-payment row. Besides amounts and ids, it keeps the whole order as text
 * in OrderInfoJson. CheckTime, PayTime and QueryTime are long values rather than DateTime.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 待处理线上支付订单: a row of the pending online-payment table (its own connection, TodoOrderWriteConnStr), read and written with Dapper.
    /// </summary>
    public class TodoOrder : GarvetraCreateEntityBase
    {
        public decimal Amount { get; set; }
        public string BillCode { get; set; }
        public string BuyerID { get; set; }
        public string ChannelType { get; set; }
        public long CheckTime { get; set; }
        public string CompCode { get; set; }
        /// <summary>
        /// ErrorMsg is a string next to State, so a failure text can be stored on the same row as
        /// the order it belongs to.
        /// </summary>
        public string ErrorMsg { get; set; }
        public string MasterID { get; set; }
        public string MemID { get; set; }
        public string MerchantNo { get; set; }
        public string OrderInfoJson { get; set; }
        public int OrderType { get; set; }
        public string OrgNo { get; set; }
        public string OutTradeNo { get; set; }
        public long PayTime { get; set; }
        public long QueryTime { get; set; }
        public string PayType { get; set; }
        public string ShopID { get; set; }
        public string ShopMerchantCodeID { get; set; }
        public string SignKey { get; set; }
        public int Source { get; set; }
        /// <summary>
        /// State is a bare int, and this class does not define which numbers mean which processing
        /// stage.
        /// </summary>
        public int State { get; set; }
        public string TerminalId { get; set; }
    }
}
