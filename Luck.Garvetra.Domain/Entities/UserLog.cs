/*
 * Holds one operation-log row. Unlike the other entities shown, it has no base class, so it
 * declares Id and CreateTime itself.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 操作日志 (tbl_user_log): the row the operation log writes for each logged action.
    /// </summary>
    public class UserLog
    {
        public string Id { get; set; }
        public string Area { get; set; }
        public int ActionType { get; set; }
        /// <summary>
        /// OldValue and NewValue are strings, so any logged value reaches this row as text.
        /// </summary>
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string IpAddress { get; set; }
        public long CreateTime { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public string UserId { get; set; }
        public string UserAccount { get; set; }
        public string UserName { get; set; }
        public string Remark { get; set; }
        public byte Status { get; set; }
    }
}
