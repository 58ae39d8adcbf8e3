namespace Luck.Common.Utility
{
    /// <summary>
    /// One row of the operation log (tbl_user_log) or of the user flow log (tbl_user_flowlog) of
    /// a company's log database; ConnectionString names that database and is no column.
    /// </summary>
    public class LuckLogModel
    {
        public string Id { get; set; }
        /// <summary>操作模块</summary>
        public string Area { get; set; }
        /// <summary>ActionsType</summary>
        public int ActionType { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string IpAddress { get; set; }
        /// <summary>yyyyMMddHHmmss</summary>
        public long CreateTime { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public string UserId { get; set; }
        public string UserAccount { get; set; }
        public string UserName { get; set; }
        public string Remark { get; set; }
        /// <summary>1 succeeded, 0 failed</summary>
        public byte Status { get; set; }
        public string ConnectionString { get; set; }
    }
}
