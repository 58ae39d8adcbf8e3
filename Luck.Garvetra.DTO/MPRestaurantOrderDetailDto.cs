using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单明细输出类
    /// </summary>
    public class MPRestaurantOrderLogOutDto {
        /// <summary>
        /// 母单号
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string XFOrderID { get; set; }
        /// <summary>
        /// 下单时间（long格式）
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 餐厅订单状态
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 桌号
        /// </summary>
        public string DeskNo { get; set; }

        /// <summary>
        /// 叫号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 原点餐单母单号
        /// </summary>
        public string UnionOrderId { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 门店电话
        /// </summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 明细列表
        /// </summary>
        public List<MPRestaurantOrderDetailOutDto> Items { get; set; }
    }
    /// <summary>
    /// 订单详情
    /// </summary>
    public class MPRestaurantOrderDetailOutDto
    {

        /// <summary>
        /// 明细主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 餐厅主单
        /// </summary>
        public string RestaurantOrderId { get; set; }

        /// <summary>
        /// 餐厅整单或者点餐单的订单主键
        /// </summary>
        public string RestaurantUnionOrderId { get; set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品类型 0常规商品 1电子卡 2赠品书 3电子相册 4餐厅商品
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Quanity { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总价格
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 计时时长
        /// </summary>
        public string ChargingDuration { get; set; }

    }
    /// <summary>
    /// 查看餐厅订单详情的DTO
    /// </summary>
    public class MPRestaurantOrderDetailLookDto
    {
        /// <summary>
        /// 母单号
        /// </summary>
        public string RestaurantOrderID { get; set; }
        /// <summary>
        /// 订单类型 0 临时销售，1 加菜单，2 换菜单
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 餐厅订单状态
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 下单时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public long PayTime { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 桌位
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 桌号名称
        /// </summary>
        public string DeskName { get; set; }

        /// <summary>
        /// 叫号牌
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 微信用户组id
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 主单原始金额
        /// </summary>
        public decimal MainOrderMoney { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 实际买单
        /// </summary>
        public decimal ActualPayMoney { get; set; }
        /// <summary>
        /// 菜品列表
        /// </summary>
        public List<MPRestaurantOrderDetailOutDto> OrderDetailList { get; set; }
        /// <summary>
        /// 加菜单的菜品列表
        /// </summary>
        public List<MPRestaurantOrderAddDetailOutDto> OtherOrderDetailList { get; set; }
        /// <summary>
        /// 退菜单的菜品列表
        /// </summary>
        public List<MPRestaurantOrderDetailOutDto> ReturnOrderDetailList { get; set; }
        /// <summary>
        /// 营销列表
        /// </summary>
        public List<OrderActivityDto> ActInfo { get; set; }
        /// <summary>
        /// 买单使用的支付方式
        /// </summary>
        public List<OrderPayOutputDto> Payments { get; set; }
    }
    /// <summary>
    /// 订单其他订单的商品明细输出类
    /// </summary>
    public class MPRestaurantOrderAddDetailOutDto
    {
        /// <summary>
        /// 加菜时间
        /// </summary>
        public long AddFoodTime { get; set; }
        /// <summary>
        /// 加菜总额
        /// </summary>
        public decimal AddFoodMoney { get; set; }
        /// <summary>
        /// 餐厅订单状态
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 商品详情
        /// </summary>
        public List<MPRestaurantOrderDetailOutDto> Items { get; set; }
    }
}
