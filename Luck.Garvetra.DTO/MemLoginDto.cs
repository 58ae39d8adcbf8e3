namespace Luck.Garvetra.DTO
{
    public class MemLoginDto
    {
        /// <summary>
        /// 会员账号/会员手机号
        /// </summary>
        public string CardOrMobile { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 邀请码
        /// </summary>
        public string EncryptCode { get; set; }
        /// <summary>
        /// 登录类型  账号密码登录为 0、微信登录为 1 、QQ 登录为 2 、钉钉登录为 3
        /// </summary>
        public int LoginType { get; set; }
        /// <summary>
        /// OpenID, Avatar and UnionID go with the non-password LoginType values.
        /// </summary>
        public string OpenID { get; set; }
        public string Avatar { get; set; }
        public string UnionID { get; set; }
        public int AppType { get; set; }
        
    }
}
