/*
 * Records a payment request: store, trade number, bill type, detail, pay and channel types, buyer,
 * terminal, order number and a key.
 */
namespace Luck.Server.DTO
{
    public class PrePaymentLogDto
    {
        public int CompID { get; set; }
        public string OutTradeNo { get; set; }
        public int BillType { get; set; }
        public string Detail { get; set; }
        public string PayType { get; set; }
        public string ChannelType { get; set; }
        public string BuyerID { get; set; }
        public string TerminalID { get; set; }
        public string OrderNum { get; set; }
        public string Key { get; set; }

    }
}
