/*
 * A queued post-order job that carries the order, its lines, payments, member, level and staff as
 * text, plus an int State.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单任务队列 (tbl_order_task_queue): work left to do after an order (commission, statistics).
    /// </summary>
    public class OrderTaskQueue : GarvetraCreateEntityBase
    {
        public string CompCode { get; set; }
        public string MasterID { get; set; }
        public string MemLevelInfo { get; set; }
        /// <summary>
        /// The Info fields and StaffData are strings, so each holds its data serialized rather than
        /// as linked rows.
        /// </summary>
        public string MemberAccountInfo { get; set; }
        public string MemberInfo { get; set; }
        public string OrderDetailInfo { get; set; }
        public string OrderInfo { get; set; }
        public int OrderType { get; set; }
        public string PayMentInfo { get; set; }
        public string ShopID { get; set; }
        public string StaffData { get; set; }
        /// <summary>
        /// State is a plain int.
        /// </summary>
        public int State { get; set; }
    }
}
