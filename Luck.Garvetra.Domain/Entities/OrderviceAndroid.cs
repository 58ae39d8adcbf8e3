namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 安卓补单记录 (tbl_ordervice_android): an order a terminal resent after a payment.
    /// </summary>
    public class OrderviceAndroid : GarvetraCreateEntityBase
    {
        public int OrderType { get; set; }
        public string SN { get; set; }
        public string ip { get; set; }
        public string jsonStr { get; set; }
        public string machine { get; set; }
        public string orderid { get; set; }
        public string outTradeNo { get; set; }
        public string remark { get; set; }
    }
}
