using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 自定义字段输入dto
    /// </summary>
    public class CustomFieldsInputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [RegularExpression("^[1-9]\\d*$", ErrorMessage = "必须选择一个类别")]

        public int Type { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入属性名称")]
        [RegularExpression("^[a-zA-Z0-9_\u4e00-\u9fff]+$", ErrorMessage = "属性名称必须是字母,数字,汉字,下划线")]
        public string FieldName { get; set; }
        /// <summary>
        /// 自定义属性类型
        /// </summary>
        [RegularExpression("^[1-9]\\d*$", ErrorMessage = "必须选择一个属性类型")]
        public int FieldType { get; set; }
        /// <summary>
        /// 字段属性值,radio和checkbox类型: 广东省=广东省,北京市,广州市
        /// </summary>
        public string FieldValue { get; set; }
        /// <summary>
        /// 是否必填(1.是,2.否)
        /// </summary>
        public int IsRequired { get; set; }

        /// <summary>
        /// 是否使用(1.是,2.否)
        /// </summary>
        public int IsUsed { get; set; }

        /// <summary>
        /// 是否自定义(1.是,2.否)
        /// </summary>
        public int IsCustom { get; set; }
    }
}
