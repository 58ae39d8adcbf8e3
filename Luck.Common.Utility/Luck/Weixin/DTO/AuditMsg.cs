namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 提交小程序审核的返回
    /// </summary>
    public class AuditMsg
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
        /// <summary>
        /// Property names mirror the reply's JSON keys, so keep them unchanged.
        /// </summary>
        public string auditid { get; set; }
    }
}
