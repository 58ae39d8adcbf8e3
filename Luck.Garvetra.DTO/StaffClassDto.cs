/*
 * Defines three shapes of staff-class data: a base id and name, an API form that adds a remark,
 * and an editable form. Only the editable form checks its ClassName, which must be 1 to 20 ASCII
 * letters, digits, underscores or CJK ideographs.
 */
using Luck.Garvetra.Core;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工分类Base实体
    /// </summary>
    public class StaffClassBaseDto
    {
        public string Id { get; set; }

        /// <summary>
        /// Unlike StaffClassDto.ClassName, no required, length or character rule applies here.
        /// </summary>
        public string ClassName { get; set; }
    }

    /// <summary>
    /// 员工分类API实体
    /// </summary>
    public class StaffClassAPIDto
    {
        public string Id { get; set; }

        public string ClassName { get; set; }

        public string Remark { get; set; }
    }
    /// <summary>
    /// 员工分类
    /// </summary>
    public class StaffClassDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入用户名")]
        [RegularExpression(@"^[a-zA-Z0-9_\u4e00-\u9fff]{1,20}$", ErrorMessage = "员工分类必须是1-20位字母,数字,汉字,下划线")]
        public string ClassName { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remark { get; set; }
    }
}
