/*
 * Carries a password change for one member: its Id, the Check mode, and the old and new passwords
 * as plain strings.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员密码调整
    /// </summary>
    public class MemCardUpdatePwdInputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 0不需要验证旧密码直接修改
        /// 1需要验证旧密码
        /// </summary>
        public int Check { get; set; }
        public string OldPwd { get; set; }
        public string NewPwd { get; set; }
    }
}
