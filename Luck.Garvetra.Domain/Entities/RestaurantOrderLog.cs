using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单抬头|一个订单一个
    /// </summary>	
    public class RestaurantOrderLog : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 0|普通订单|1|拼团订单|2|陪add|3分享订单|4|拼单
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 下单会员
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 订单状态|0|已创建|1|已结算|2|已下线|3已作废
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 创建人_Openid
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 是否是删除状态 0正常  1 删除
        /// </summary>
        public int IsDelete { get; set; }
        /// <summary>
        /// 桌牌号
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 包间ID
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 叫号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 状态，0当前商家的正常订单，1 当前商家的合并单，2渠道订单，3合并单
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 合并订单ID
        /// </summary>
        public string UnionOrderId { get; set; }
        /// <summary>
        /// 商品夹1.0   订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 商品夹1.0   订单编号
        /// </summary>
        public string OrderCode { get; set; }
        /// <summary>
        /// 商品夹1.0   下单人openID
        /// </summary>
        public string OrderOpenID { get; set; }
        /// <summary>
        /// 商品夹1.0   是否是来自商品夹1.0的订单  0 普通订单 1 商品夹小程序订单
        /// </summary>
        public int IsSourceApplet { get; set; }
    }
}
