namespace Luck.Server.DTO
{
    public class WxMemberElteVoDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// UnionID and OpenID are WeChat identifiers kept as strings. CompID is a string here too,
        /// unlike the int CompID elsewhere.
        /// </summary>
        public string UnionID { get; set; }
        public string OpenID { get; set; }
        public string CompID { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 微信头像
        /// </summary>
        public string HeadImgUrl { get; set; }
        /// <summary>
        /// 店铺编号
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string CompName { get; set; }
        /// <summary>
        /// 是否已经介入玖玖系统(微聊)1 已接入 0否
        /// </summary>
        public int MemjiujiuState { get; set; }
        /// <summary>
        /// 渠道标记
        /// </summary>
        public string AgentTag { get; set; }
    }
}
