namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 自定义字段输出dto
    /// </summary>
    public class CustomFieldsOutputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 字段类型
        /// </summary>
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

        /// <summary>
        /// 能否修改必填
        /// </summary>
        public byte CanSetRequired { get; set; }

        /// <summary>
        /// 能否修改开启
        /// </summary>
        public byte CanSetUsed { get; set; }
    }
}
