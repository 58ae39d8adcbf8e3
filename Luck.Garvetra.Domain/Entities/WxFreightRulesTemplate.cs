using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    // <summary>
    // 微信运费规则模板
    // </summary>
    public class WxFreightRulesTemplate : EntityBase<string>
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// CompID scopes the template to one account.
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// CreateTime is a long timestamp.
        /// </summary>
        public long CreateTime { get; set; }
        

        /// <summary>
        /// 运费模板
        /// </summary>
        public int FreightTemplate { get; set; }
        /// <summary>
        /// 地区名字，多地区的用逗号分开
        /// </summary>
        public string ServiceArea { get; set; }

        /// <summary>
        /// 首费
        /// </summary>
        public decimal UniformTemplateFee { get; set; }
    }
}
