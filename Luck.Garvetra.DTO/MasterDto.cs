/*
 * Staff account DTOs for editing, listing, filtering and self-service updates. MasterBaseDto and
 * its shop subclass form one small hierarchy. MasterDto is a separate root: its input subclass
 * adds Password, and its output subclass adds role and shop names and CreateTime. Only the two
 * self-update DTOs have validation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    public class MasterBaseDto
    {
        public string Id { get; set; }
        public string UserName { get; set; }
    }

    public class MasterShopBaseDto : MasterBaseDto
    {
        public string ShopID { get; set; }
        public string UserAccount { get; set; }
    }

    /// <summary>
    /// Repeats Id and UserName instead of deriving from MasterBaseDto, so a MasterDto cannot be
    /// passed where a MasterBaseDto is expected.
    /// </summary>
    public class MasterDto    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string UserAccount { get; set; }
        public string Mobile { get; set; }
        public int State { get; set; }
        public string Remark { get; set; }
        public string RoleId { get; set; }
        public string ShopID { get; set; }
        public string Address { get; set; }
    }

    public class MasterInputDto:MasterDto
    {
        public string Password { get; set; }
    }

    public class MasterOutputDto:MasterDto
    {
        public string RoleName { get; set; }
        public string ShopName { get; set; }
        public string Password { get; set; }
        public long CreateTime { get; set; }
    }

    public class MasterFilterDto
    {
        public string UserName { get; set; }
        /// <summary>
        /// State is a non-nullable int, so a filter that omits it arrives as 0.
        /// </summary>
        public int State { get; set; }
        public string RoleId { get; set; }
        public string ShopID { get; set; }
    }

    public class MasterUpdateMyInfoDto
    {
        public string Id { get; set; }
        public string UserAccount { get; set; }
        [Required(ErrorMessage = "必须填用户姓名"),
         RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$", ErrorMessage = "用户姓名必须是字母,数字,汉字,下划线")]
        public string UserName { get; set; }
        /// <summary>
        /// Mobile must be 11 digits: 1, then 3 to 9, then nine more. 15000000000 passes and
        /// 12000000000 fails on its second digit.
        /// </summary>
        [Required,RegularExpression(@"^1[3456789]\d{9}$", ErrorMessage = "手机号码不正确")]
        public string Mobile { get; set; }
        public string Remark { get; set; }
        public string Address { get; set; }
    }

    public class MasterUpdateMyPasswordDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Required already fails on an empty string, so the empty-only first alternative never
        /// makes the value valid. In effect 3 to 20 characters from the listed set are needed: "ab"
        /// fails and "pa#s_1" passes. Password below follows the same rule.
        /// </summary>
        [Required(ErrorMessage = "必须填写原始密码"),
            RegularExpression(@"^\s{0}$|^[a-zA-Z0-9_\@\.\!\#]{3,20}$", ErrorMessage = "必须是字母、数字、_、@、.、!、#符号组成，输入长度3-20位字符")]
        public string OldPwd { get; set; }
        [Required(ErrorMessage = "必须填写新密码"),
            RegularExpression(@"^\s{0}$|^[a-zA-Z0-9_\@\.\!\#]{3,20}$", ErrorMessage = "必须是字母、数字、_、@、.、!、#符号组成，输入长度3-20位字符")]
        public string Password { get; set; }
    }

}
