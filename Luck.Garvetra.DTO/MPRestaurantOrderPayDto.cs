using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 保存订单输入
    /// </summary>
    public class MPRestaurantOrderPayDto
    {
        /// <summary>
        /// 用户小程序Openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 门店小程序appid
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 桌号
        /// </summary>
        public string DeskNo { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        public List<MPRestaurantOrderPayGoodsDto> GoodsList { get; set; }
    }
    /// <summary>
    /// 小程序订单新增输出类
    /// </summary>
    public class MPRestaurantOrderPayOutDto {
        /// <summary>
        /// 母单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 母单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 订单类型（1继续点餐，2加菜单，3整单）
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 明细信息
        /// </summary>
        public object Details { get; set; }
        /// <summary>
        /// 叫号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 桌号
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 桌号名称
        /// </summary>
        public string DeskName { get; set; }
    }

    /// <summary>
    /// 商品配送信息
    /// </summary>
    public class MPRestaurantOrderPayGoodsDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型 0常规商品 1电子卡 2赠品书 3电子相册 4餐厅商品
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
        /// 商品数量
        /// </summary>
        public decimal GoodsNum { get; set; }

        /// <summary>
        /// 商品主图
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 商品单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 商品特价
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 商品库存数量
        /// </summary>
        public decimal StockNum { get; set; }

        /// <summary>
        /// 商品规格的id
        /// </summary>
        public string SpecsID { get; set; }

        /// <summary>
        /// 商品规格名称
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 商品计量单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 商品口味
        /// </summary>
        public List<OrderDetailGoodsFlavorValueDto> GoodsFlavorList { get; set; }
    }
    /// <summary>
    /// 待付款商品
    /// </summary>
    public class MPRestaurantWaitPayGoodsDto: MPRestaurantOrderPayGoodsDto
    {
        /// <summary>
        /// 订单明细ID
        /// </summary>
        public string OrderDetailID { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 计费时长
        /// </summary>
        public string ChargingDuration { get; set; }
    }


    /// <summary>
    /// 小程序PC端订单创建dto
    /// 餐厅才可以用的DTO
    /// </summary>
    public class MPRestaurantConsumeBillDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 门店I
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 主单数据
        /// </summary>
        public MPRestaurantConsumeOrderInputDto Order { get; set; }
        /// <summary>
        /// 订单明细数据
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// API版本号
        /// </summary>
        public int APIVersionNumber { get; set; }
    }

    /// <summary>
    /// 小程序PC端订单创建dto
    /// 餐厅才可以用的DTO
    /// </summary>
    public class MPRestaurantConsumeOrderInputDto : ConsumeOrderInputDto
    {
        /// <summary>
        /// 微信用户组id
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 餐单用
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 用户当前订单Id
        /// </summary>
        public string OrderId { get; set; }
    }

    /// <summary>
    /// 小程序餐厅保存订单
    /// </summary>
    public class MPRestaurantMiniPayInputDto
    {
        /// <summary>
        /// 用户小程序openID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 门店小程序appID
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        public string PayMoney { get; set; }
        /// <summary>
        /// 支付相关信息
        /// </summary>
        public MPRestaurantConsumeBillDto PayDetail { get; set; }
    }

    /// <summary>
    /// 餐厅小单下单商品输出dto
    /// </summary>
    public class MPRestaurantPayGoodsOutDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型0常规商品 1电子卡 2赠品书 3电子相册 4餐厅商品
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
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }

        /// <summary>
        /// 商品主图
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 实际单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 优惠后金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 规格编号
        /// </summary>
        public string SpecsID { get; set; }
        /// <summary>
        /// 计时时长
        /// </summary>
        public string ChargingDuration { get; set; }
    }
}
