using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 查询字段入参对象
    /// </summary>
    public class CustomFieldsQueryDto
    {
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
        /// 是否自定义(1.是,2.否)
        /// </summary>
        public int IsCustom { get; set; }
    }
}
