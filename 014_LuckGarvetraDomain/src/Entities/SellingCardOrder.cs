namespace Luck.Garvetra.Domain.Entities
{
    public class SellingCardOrder : GarvetraRevokeEntityBase
    {
        public string BillCode { get; set; }
        public decimal CardMoney { get; set; }
        public decimal CurrentMoney { get; set; }
        public decimal CurrentPoint { get; set; }
        public string IndustryObjectID { get; set; }
        public string MemID { get; set; }
        public int OrderType { get; set; }
        public string Remark { get; set; }
        public string RevokeRemark { get; set; }
        public string ShopID { get; set; }
        public int Source { get; set; }
    }
}
