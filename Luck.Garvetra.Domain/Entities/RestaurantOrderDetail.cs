using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单详细
    /// </summary>	
    public class RestaurantOrderDetail : EntityBase<string>
    {
        /// <summary>
        /// 订单id
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderCode { get; set; }
        /// <summary>
        /// 详细ID
        /// </summary>
        public string OrderDetailID { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 抵扣金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Quanity { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImg { get; set; }
        /// <summary>
        /// 毛利
        /// </summary>
        public decimal Profit { get; set; }
        /// <summary>
        /// 是否积分
        /// </summary>
        public int IsPoint { get; set; }
        /// <summary>
        /// 积分比例
        /// </summary>
        public decimal PointPercent { get; set; }
        /// <summary>
        /// 订单详情是否可退款|2余额支付或订单未支付
        /// </summary>
        public int IsPay { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 加菜时间|餐厅点餐时间
        /// </summary>
        public long AddFoodTime { get; set; }
        /// <summary>
        /// 已退款数量
        /// </summary>
        public decimal RefundedQty { get; set; }
        /// <summary>
        /// 当前服务员
        /// </summary>
        public string Openid { get; set; }
        /// <summary>
        /// 昵称（服务员名字）
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 1桌码|2堂食二维码
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 1桌码绑定的包间|2堂食二维码生成者操作人openId
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 加菜触发修改商品分类|1是
        /// </summary>
        public int IsModify { get; set; }
        /// <summary>
        /// 餐厅终端的订单号
        /// </summary>
        public string RestaurantOrderId { get; set; }
        /// <summary>
        /// 合并结账的订单
        /// </summary>
        public string RestaurantUnionOrderId { get; set; }
        /// <summary>
        /// 订单详情计时时间(可以用这个时间去计费，也可以用创建时间去计算等)大于0:计费商品
        /// </summary>
        public string ChargingDuration { get; set; }
        /// <summary>
        /// 是否已上传(0未上传)
        /// </summary>
        public int IsUpload { get; set; }
    }
}
