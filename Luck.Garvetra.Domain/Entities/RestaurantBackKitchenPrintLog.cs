using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 打印日志
    /// </summary>	
    public class RestaurantBackKitchenPrintLog
    {
        /// <summary>
        /// 独有ID
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 餐厅终端的订单号
        /// </summary>
        public string RestaurantOrderId { get; set; }
        /// <summary>
        /// 合并结账的订单
        /// </summary>
        public string RestaurantUnionOrderId { get; set; }
        /// <summary>
        /// 打印类型|0|结算|1|云票|2|出单联
        /// </summary>
        public int PrintType { get; set; }
        /// <summary>
        /// 状态|0|成功|1|失败
        /// </summary>
        public int PrintState { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string ErrInfo { get; set; }
        /// <summary>
        /// 下单会员
        /// </summary>
        public string OrderOperatorID { get; set; }
        /// <summary>
        /// 创建操作员
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
    }
}
