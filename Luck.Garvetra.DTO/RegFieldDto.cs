/*
 * Describes a form field with its name, type, required flag and value, plus a name and value pair
 * and a custom field value keyed by CustomID. IsCustomfield appears in both RegFieldDto and
 * FieldItemDto as an int.
 */
namespace Luck.Garvetra.DTO
{
    public class RegFieldDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 是否自定义字段 0系统字段 1 自定义字段
        /// </summary>
        public int IsCustomfield { get; set; }
        /// <summary>
        /// 节点元素Id
        /// </summary>
        public string CustomfieldId { get; set; }
        public string ItemName { get; set; }
        public string ItemEshName { get; set; }
        public int IsRequired { get; set; }
        /// <summary>
        /// 0:输入型 1选项型 日期型
        /// </summary>
        public int ItemType { get; set; }
        /// <summary>
        /// FieldValue is a string whatever ItemType is, so option and date values also arrive as
        /// text.
        /// </summary>
        public string FieldValue { get; set; }
    }

    public class FieldItemDto
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int IsCustomfield { get; set; }
    }

    public class WxCustomFieldsValueDto
    {
        public string CustomID { get; set; }
        public string ModelValue { get; set; }
    }
}
