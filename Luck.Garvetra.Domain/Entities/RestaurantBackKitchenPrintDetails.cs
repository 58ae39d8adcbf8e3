using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 打印日志详情
    /// </summary>	
    public class RestaurantBackKitchenPrintDetails
    {
        /// <summary>
        /// 独有ID
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }
        /// <summary>
        /// 打印日志ID
        /// </summary>
        public string PrintLogID { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string EquipmentID { get; set; }
        /// <summary>
        /// 打印类型|0|普票|1云票
        /// </summary>
        public int PrinterMode { get; set; }
        /// <summary>
        /// 状态|0|成功|1|失败
        /// </summary>
        public int PrintState { get; set; }
        /// <summary>
        /// 打印内容
        /// </summary>
        public string PrintContent { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrInfo { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
    }
}
