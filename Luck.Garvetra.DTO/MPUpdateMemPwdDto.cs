namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Member password change. UpdateType 1 is the forgotten-password path, checked with Mobile and
    /// YZCode. 2 is a change from the member center, using OldPassWord.
    /// </summary>
    public class MPUpdateMemPwdDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 1忘记 2会员中心修改
        /// </summary>
        public int UpdateType { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 忘记支付密码验证码
        /// </summary>
        public string YZCode { get; set; }
        /// <summary>
        /// 原始密码
        /// </summary>
        public string OldPassWord { get; set; }

        /// <summary>
        /// 新密码
        /// </summary>
        public string NewPassWord { get; set; }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string ConfirmPassWord { get; set; }
    }
}
