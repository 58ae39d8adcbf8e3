/*
 * Carries a store's profile, location and contact with its WeChat credential pair, identity mode,
 * audit state and an authorization flag, all as plain settable properties.
 */
namespace Luck.Server.DTO
{
    public class CollectMoneyInfoDto
    {
        public int CompID { get; set; }
        public string CompCode { get; set; }
        /// <summary>
        /// Coordinates are decimal, which keeps stored degree values exact without binary rounding.
        /// </summary>
        public decimal longitude { get; set; }
        public decimal latitude { get; set; }
        public string CompName { get; set; }
        public string AgentTag { get; set; }
        public string CompAddress { get; set; }
        public string LinkMobile { get; set; }
        public string CompImage { get; set; }
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        //独立身份:1是独立身份，0是统一身份
        public int IsIndependent { get; set; }
        //认证状态:0还没进行审核    1已提交审核，等待审核   -1已经失败  审核成功才能上架
        public int AuditState { get; set; }

        /// <summary>
        /// IsAuthorize is a plain integer, 0 when never set, and the type gives it no fixed set of
        /// values.
        /// </summary>
        public int IsAuthorize { get; set; }
    }
}
