using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 门店打印模板
    /// </summary>	
    public class ShopPrintTemplate : GarvetraModifyEntityBase
    {
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 小票模板|如果为空用系统默认
        /// </summary>
        public string TicketTemplate { get; set; }
        /// <summary>
        /// 小票云模板
        /// </summary>
        public string TicketCloudTemplate { get; set; }
        /// <summary>
        /// 三联单模板|如果为空用系统默认
        /// </summary>
        public string TriplicateTemplate { get; set; }
        /// <summary>
        /// 后厨模板标准餐厅使用
        /// </summary>
        public string TicketBackKitchenTemplate { get; set; }
        /// <summary>
        /// 打印设置
        /// </summary>
        public string PrintSetting { get; set; }
        /// <summary>
        /// 是否是私有|0|公有|1是
        /// </summary>
        public int IsPrivite { get; set; }
    }
}
