using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 餐厅订单设置
    /// </summary>	
    public class RestaurantConfig : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 餐厅模式|1|餐厅模式-都能用|2|明档厨房|3标准餐厅
        /// </summary>
        public int Pattern { get; set; }
        /// <summary>
        /// 出单编号规则|0|流水号|1|同单笔商品递增
        /// </summary>
        public int RulesOrderNo { get; set; }
        /// <summary>
        /// 编号从某位开始
        /// </summary>
        public string RulesOrderNoStart { get; set; }
        /// <summary>
        /// 是否开启给商品绑定门店档口叫号设备|0|否|1|是
        /// </summary>
        public int CallNo { get; set; }
        /// <summary>
        /// 自动接单是否开启|0|否|1|是
        /// </summary>
        public int AutoReceive { get; set; }
        /// <summary>
        /// 点餐方式|1|点餐上桌（点餐自下单，必须依赖挂单模式）|2|点餐下单见单出单
        /// </summary>
        public int DiningMode { get; set; }
        /// <summary>
        /// 自动接单打印(是否需要自动接单，返回执行成功才打印)0:否|1:是
        /// </summary>
        public int AutoReceivePrint { get; set; }
        /// <summary>
        /// 是否开启先付后吃|0|否|1|是
        /// </summary>
        public int EatForPay { get; set; }
        /// <summary>
        /// 印模式
        /// </summary>
        public string PrintInfo { get; set; }
        /// <summary>
        /// 叫号模式
        /// </summary>
        public string CallInfo { get; set; }
    }
}
