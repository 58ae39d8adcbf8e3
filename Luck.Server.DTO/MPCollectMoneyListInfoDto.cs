namespace Luck.Server.DTO
{
    /// <summary>
    /// AuditState here also lists 2 for a passed audit. IsNeedAuthorize and IsAuthorize are
    /// separate 1/0 flags and can differ.
    /// </summary>
    public class MPCollectMoneyListInfoDto
    {
        public int ID { get; set; }
        public int CompID { get; set; }
        public string AppID { get; set; }
        public string AppSecret { get; set; }

        /// <summary>
        /// 独立身份
        /// 1 是
        /// 0 否
        /// </summary>
        public int IsIndependent { get; set; }
        /// <summary>
        /// 是否授权
        /// 1 是
        /// 0否 
        /// </summary>
        public int IsNeedAuthorize { get; set; }
        /// <summary>
        /// 是否授权
        /// 1 是
        /// 0 否
        /// </summary>
        public int IsAuthorize { get; set; }
        /// <summary>
        /// 0还没进行审核
        /// 1已提交审核
        /// -1审核失败
        /// 2审核成功
        /// </summary>
        public int AuditState { get; set; }
    }
}
