using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 会员次数扣减规则设置
    /// </summary>	
    public class DeductionRuleSet : GarvetraEntityBase
    {
        /// <summary>
        /// 操作的项目ID
        /// </summary>
        public string ProjectId { get; set; }
        /// <summary>
        /// 间隔天数
        /// </summary>
        public int DeductionsDay { get; set; }
        /// <summary>
        /// 扣次数量
        /// </summary>
        public int DeductionsCount { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 类型|1项目贴|2商品费|3偷鸡扣次
        /// </summary>
        public int Classify { get; set; }
    }
}
