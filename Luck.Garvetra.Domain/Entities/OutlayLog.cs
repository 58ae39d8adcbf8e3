/*
 * Holds one outlay entry, with the amount in Money beside its category ids, shop and remark; Date
 * is an int rather than a DateTime, and the class computes nothing.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 支出记录 (tbl_outlay_log).
    /// </summary>
    public class OutlayLog : GarvetraEntityBase
    {
        public string CateId { get; set; }
        public int Date { get; set; }
        public string MasterAccount { get; set; }
        public decimal Money { get; set; }
        public string ParentCateId { get; set; }
        public string Remark { get; set; }
        public string ShopID { get; set; }
    }
}
