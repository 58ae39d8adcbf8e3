using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 自定义字段值表
    /// </summary>	
    public class CustomFieldValue : EntityBase<string>
    {
        /// <summary>
        /// 自定义字段ID
        /// </summary>
        public string CustomID { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 0:会员 |1消费养老金会员
        /// </summary>
        public int CustomType { get; set; }
        /// <summary>
        /// 业务id|会员ID
        /// </summary>
        public string ModelID { get; set; }
        /// <summary>
        /// 业务ID对应的自定义字段对应的值
        /// </summary>
        public string ModelValue { get; set; }
    }
}
