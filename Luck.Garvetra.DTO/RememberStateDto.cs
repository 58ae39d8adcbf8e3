namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工登录记住密码
    /// </summary>
    public class RememberStateDto
    {
        /// <summary>
        /// 记住状态
        /// </summary>
        public int remember_pwd { get; set; }
        /// <summary>
        /// 员工账号
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 员工名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 员工密码
        /// </summary>
        public string pwd { get; set; }
    }
}
