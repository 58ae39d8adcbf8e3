namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 临时支付订单 (tbl_order_temp): a payment started at a terminal, before it becomes a business order.
    /// </summary>
    public class OrderTemp : Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID, kept as text in this table.
        /// </summary>
        public string CompID { get; set; }
        public long CreateTime { get; set; }
        public string BillCode { get; set; }
        public string ChannelType { get; set; }
        public string CompCode { get; set; }
        public string ErrorMsg { get; set; }
        public string Key { get; set; }
        public string MasterID { get; set; }
        public string MerchantNo { get; set; }
        public decimal Money { get; set; }
        public string OrderInfoJson { get; set; }
        public int OrderType { get; set; }
        public string OutTradeNo { get; set; }
        public string PayType { get; set; }
        public string ShopID { get; set; }
        public string ShopMerchantCodeID { get; set; }
        public int Source { get; set; }
        public int State { get; set; }
        public string TerminalTrace { get; set; }
        public string Terminalid { get; set; }
    }
}
