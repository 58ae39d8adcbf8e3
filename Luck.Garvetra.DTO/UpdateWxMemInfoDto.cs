/*
 * Member profile update fields with pattern checks only and no Required attribute.
 * RegularExpressionAttribute treats null and empty strings as valid, so any field may be left null
 * or empty and still pass.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// CardName allows up to 20 letters, digits, underscores, CJK ideographs or the middle dot ·,
    /// so a 21-character name fails. The password fields allow _, @ and . but not ! or #.
    /// </summary>
    public class UpdateWxMemInfoDto
    {
        /// <summary>
        /// 姓名
        /// </summary>
        [RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FFF\·]{0,20}$", ErrorMessage = "会员名称必须是字母,数字,汉字和字符·组成,输入长度20位以内字符")]
        public string CardName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [RegularExpression(@"^\s{0}$|^1[3456789]\d{9}$", ErrorMessage = "手机号码不正确")]
        public string Mobile { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [RegularExpression(@"^\s{0}$|^[a-zA-Z0-9_\@\.]{3,20}$", ErrorMessage = "必须是字母、数字、_、@、.符号组成，输入长度3-20位字符")]
        public string PassWord { get; set; }

        /// <summary>
        /// 旧密码
        /// </summary>
        [RegularExpression(@"^\s{0}$|^[a-zA-Z0-9_\@\.]{3,20}$", ErrorMessage = "必须是字母、数字、_、@、.符号组成，输入长度3-20位字符")]
        public string OPassWord { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public string BirthDay { get; set; }
    }
}
