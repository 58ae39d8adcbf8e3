/*
 * One row for each staff member assigned to an order, with the staff name stored next to the id
 * and an int AssignType.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单提成记录 (tbl_order_commission_log).
    /// </summary>
    public class OrderCommissionLog : GarvetraCreateEntityBase
    {
        public int AssignType { get; set; }
        public string OrderID { get; set; }
        public string ShopID { get; set; }
        public string StaffID { get; set; }
        public string StaffName { get; set; }
    }
}
