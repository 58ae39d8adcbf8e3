using System;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 自定义字段表
    /// </summary>	
    public class CustomFields : GarvetraEntityBase
    {
        /// <summary>
        /// 自定义类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 类型|0|文本|1|多选|2|单选|3|日期
        /// </summary>
        public int FieldType { get; set; }
        /// <summary>
        /// 字段类型为1/2时的值
        /// </summary>
        public string FieldValue { get; set; }
        /// <summary>
        /// 是否必填
        /// </summary>
        public int IsRequired { get; set; }
        /// <summary>
        /// 是否使用|0|不启用|1|启用
        /// </summary>
        public int IsUsed { get; set; }
        /// <summary>
        /// 是否自定义字段|0默认|1自定义
        /// </summary>
        public int IsCustom { get; set; }
        /// <summary>
        /// 是否可设为必填项|0可以|1|不可以
        /// </summary>
        public byte CanSetRequired { get; set; }
        /// <summary>
        /// 是否可设为启用|0可以|1|不可以
        /// </summary>
        public byte CanSetUsed { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
    }
}
