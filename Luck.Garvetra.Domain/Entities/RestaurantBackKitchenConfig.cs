using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 自动出单配置
    /// </summary>	
    public class RestaurantBackKitchenConfig
    {
        /// <summary>
        /// 独有ID
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }
        /// <summary>
        /// 出单编号规则|0|流水号|1|同单笔商品递增
        /// </summary>
        public int RulesOrderNo { get; set; }
        /// <summary>
        /// 编号从某位开始
        /// </summary>
        public string RulesOrderNoStart { get; set; }
        /// <summary>
        /// 是否开启先付后吃|0|否|1|是
        /// </summary>
        public int EatForPay { get; set; }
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
        /// 创建操作员
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public long? ModifyTime { get; set; }
        /// <summary>
        /// 修改操作员
        /// </summary>
        public string ModifyUid { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
    }
}
