/*
 * One print record per mini-program order and operator, with PrintState as an int.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 小程序订单打印记录 (tbl_MpConsume_printlog).
    /// </summary>
    public class MpConsumePrintLog : GarvetraCreateEntityBase
    {
        public string OrderID { get; set; }
        public string OrderOperatorID { get; set; }
        public int PrintState { get; set; }
        public string ShopID { get; set; }
    }
}
