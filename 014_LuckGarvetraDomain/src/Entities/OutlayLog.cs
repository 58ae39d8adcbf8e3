namespace Luck.Garvetra.Domain.Entities
{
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
