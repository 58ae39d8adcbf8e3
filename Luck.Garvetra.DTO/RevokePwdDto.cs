using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 撤单密码修改
    /// </summary>
    public class RevokePwdDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 原始密码
        /// </summary>
        [Required(ErrorMessage = "必须填写原始密码")]
        [RegularExpression("^[a-zA-Z0-9_\\@\\.]{3,20}$", ErrorMessage = "只能输入3-20个字，包含字母、数字、下划线、@、.")]
        public string OldPwd { get; set; }
        /// <summary>
        /// 新密码
        /// </summary>
        [Required(ErrorMessage = "必须填写新密码")]
        [RegularExpression("^[a-zA-Z0-9_\\@\\.]{3,20}$", ErrorMessage = "只能输入3-20个字，包含字母、数字、下划线、@、.")]
        public string Password { get; set; }
    }
}
