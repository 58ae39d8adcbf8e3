using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 注册信息项
    /// </summary>
    public class WxMemRegConfig : EntityBase<string>
    {
        /// <summary>
        /// CompID scopes the registration item to one account.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 是否默认字段 1自定义项 0默认项
        /// </summary>
        public int IsCustomfield { get; set; }
        /// <summary>
        /// 自定义字段ID
        /// </summary>
        public string CustomfieldId { get; set; }
        
        /// <summary>
        /// ItemName is the shown label.
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// ItemEshName is a second name field, stored as given.
        /// </summary>
        public string ItemEshName { get; set; }
        /// <summary>
        /// IsRequired is an int flag; no values are listed here.
        /// </summary>
        public int IsRequired { get; set; }
        /// <summary>
        /// 录入类型 1文本 2日期 3下拉 4数字
        /// </summary>
        public int ItemType { get; set; }

    }
}
