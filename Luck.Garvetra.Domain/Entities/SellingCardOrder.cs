/*
 * Holds a card-sale order. As a GarvetraRevokeEntityBase, it keeps RevokeRemark next to the
 * ordinary Remark.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 售卡单 (tbl_member_sellingcard_log): the fee paid when a member card is opened.
    /// </summary>
    public class SellingCardOrder : GarvetraRevokeEntityBase
    {
        public string BillCode { get; set; }
        public decimal CardMoney { get; set; }
        /// <summary>
        /// CurrentMoney and CurrentPoint sit on the order row itself, apart from CardMoney, and
        /// this class does not compute either of them.
        /// </summary>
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
