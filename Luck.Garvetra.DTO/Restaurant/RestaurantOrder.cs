using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Restaurant
{
    /// <summary>
    /// 点餐订单列表返回实体
    /// </summary>
    public class RestaurantOrderItemDto
    {
        /// <summary>
        /// 下单时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 餐厅订单状态
        /// </summary>
        public int RestaurantStatus { get; set; }

        /// <summary>
        /// 点单明细
        /// </summary>
        public List<RestaurantOrderDetailDto> Items { get; set; }

        /// <summary>
        /// Public parameterless constructor kept so serializers and mappers can create the DTO
        /// before filling its properties; Items stays null until it is assigned.
        /// </summary>
        public RestaurantOrderItemDto()
        {
        }

    }
    /// <summary>
    /// Search filter for the table-order log. The time bounds are strings here, unlike the long
    /// STime and ETime used by the report search DTOs.
    /// </summary>
    public class RestaurantOrderLogSearchDto
    {
        /// <summary>
        /// Start of the query range as text; nothing here checks its format or that it comes before
        /// ETime.
        /// </summary>
        public string STime { get; set; }

        /// <summary>
        /// End of the query range as text; when it is null or empty the filter is read as unbounded
        /// only if the query code treats it that way.
        /// </summary>
        public string ETime { get; set; }

        /// <summary>
        /// Restaurant order code filter, separate from BillCode; a query may set either one or
        /// both.
        /// </summary>
        public string RestaurantOrderCode { get; set; }

        public string BillCode { get; set; }
        /// <summary>
        /// Free-text key used by the back-office list.
        /// </summary>
        public string SearchKey { get; set; }
        /// <summary>
        /// Separate free-text key for the app side, so the two search inputs do not overwrite each
        /// other.
        /// </summary>
        public string AppSearchKey { get; set; }

        /// <summary>
        /// RestaurantStatus and PayStatus are ints, so an unset filter arrives as 0. For
        /// RestaurantStatus, 0 is also the editing state, so a query cannot tell "no filter" from
        /// "editing only" unless it adds its own rule.
        /// </summary>
        public int RestaurantStatus { get; set; }

        public int PayStatus { get; set; }

        /// <summary>
        /// Parameterless constructor kept so the filter can be bound from request data.
        /// </summary>
        public RestaurantOrderLogSearchDto()
        {
        }


    }


    /// <summary>
    /// 点餐订单列表返回实体
    /// </summary>
    public class RestaurantOrderLogPageDto
    {
        /// <summary>
        /// Id, BillCode, OrderId, OrderCode and UnionOrderId are separate identifiers and cannot be
        /// swapped for one another; joins and lookups depend on which one is used.
        /// </summary>
        public string Id { get; set; }
        public string BillCode { get; set; }
        public string OrderId { get; set; }
        public string OrderCode { get; set; }
        public string UnionOrderId { get; set; }
        /// <summary>
        /// OpenID of whoever placed the order; it can be empty for orders taken at the till.
        /// </summary>
        public string OrderOpenID { get; set; }

        /// <summary>
        /// 点餐时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 点餐方式（0商家端 1扫码点单 2 商城点单 3收银点单 4外卖订单)
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 包间ID
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 桌号（几号桌）
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 桌牌号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 点单状态订单状态(0 编辑状态 1未付款 3已付款)
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 订单状态（0编辑状态 1未付 2付款中 3已付 9过期）
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 消费总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 是否支付
        /// </summary>
        public int IsPay { get; set; }
        /// <summary>
        /// 表示该订单为子订单，所属主订单id
        /// </summary>
        public int IsMainOrder { get; set; }
        /// <summary>
        /// 锁单标志 1已锁单 0未锁单
        /// </summary>
        public int IsLockOrder { get; set; }
        /// <summary>
        /// 子订单是否点了菜
        /// </summary>
        public int IsDetailEmpty { get; set; }
    }



    /// <summary>
    /// 点餐明细返回
    /// </summary>
    public class RestaurantOrderDetailOutDto
    {
        /// <summary>
        /// Parameterless constructor for serialization; every list property stays null until it is
        /// set, so consumers must allow for null as well as empty.
        /// </summary>
        public RestaurantOrderDetailOutDto()
        {

        }
        /// <summary>
        /// 订单信息
        /// </summary>
        public RestaurantOrderInfoOutDto OrderInfo { get; set; }

        /// <summary>
        /// 本次订单点餐详情
        /// </summary>
        public List<RestaurantOrderDetailInfoDto> OrderDetailList { get; set; }

        /// <summary>
        /// 其他餐厅订单子订单点餐详情
        /// </summary>
        public List<RestaurantOrderDetailInfoDto> OtherOrderDetailList { get; set; }

        /// <summary>
        /// 已退商品详情
        /// </summary>
        public List<RestaurantOrderDetailInfoDto> ReturnOrderDetailList { get; set; }
        /// <summary>
        /// 优惠信息列表
        /// </summary>
        public List<OrderActivityDto> ActInfo { get; set; }

        /// <summary>
        /// 支付详情
        /// </summary>
        public List<OrderPayOutputDto> Payments { get; set; }
    }


    /// <summary>
    /// 点餐订单基本信息
    /// </summary>
    public class RestaurantOrderInfoOutDto
    {
        /// <summary>
        /// 餐厅订单id
        /// </summary>
        public string RestaurantOrderID { get; set; }
        /// <summary>
        /// 点餐方式（0商家端 1扫码点单 2 商城点单 3收银点单 4外卖订单)
        /// </summary>
        public int OrderFlag { get; set; }
        /// <summary>
        /// 点单状态订单状态(0 编辑状态 1未付款 3已付款)
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 订单状态保持和订单表一致（1编辑状态  2已确认  3已完成 4已撤销 5已退款  6存单 7消费）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 下单时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 账单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 桌号（几号桌）
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 桌牌号
        /// </summary>
        public string CallNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 会员头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 会员手机
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 撤销退款（0正常 1退款 2部分退）
        /// </summary>
        public int RevokeState { get; set; }

        /// <summary>
        /// 撤销时间
        /// </summary>
        public long RevokeTime { get; set; }
        /// <summary>
        /// 操作姓名
        /// </summary>
        public string RevokeUserName { get; set; }

        /// <summary>
        /// 撤销备注
        /// </summary>
        public string RevokeRemark { get; set; }

        /// <summary>
        /// 消费总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 是否支付
        /// </summary>
        public int IsPay { get; set; }


        /// <summary>
        /// 表示该订单为子订单，所属主订单id
        /// </summary>
        public int IsMainOrder { get; set; }
        /// <summary>
        /// 活动优惠金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零优惠金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 会员折扣优惠金额
        /// </summary>
        public decimal RebateMoney { get; set; }

        /// <summary>
        /// 基础折扣优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 总优惠金额
        /// </summary>
        public decimal TotalDiscount { get; set; }

    }

    /// <summary>
    /// 点餐明细返回（实际要求返回数据）
    /// </summary>
    public class RestaurantOrderDetailInfoDto
    {

        /// <summary>
        /// 点餐单号ID
        /// </summary>
        public string RDetailID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品类型0固定 1计重 2计时 3点餐
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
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
        /// 开始计时时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结算时间需要把计时打印出来
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 折后价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 小计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 消费数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 可退数量
        /// </summary>
        public decimal RefundableQty { get; set; }

        /// <summary>
        /// 计时计重备注
        /// 例：只显示时分秒
        /// 主食: 27g,2分32秒
        /// </summary>
        public string ChargingDuration { get; set; }

        /// <summary>
        /// 规格属性
        /// </summary>
        public string SpecsName { get; set; }

    }



    /// <summary>
    /// 桌台点餐二维码
    /// </summary>
    public class RestaurantQRCodeDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 二维码编码
        /// </summary>
        public string QRCodeNumber { get; set; }

        /// <summary>
        /// 二维码存放路径
        /// </summary>
        public string QRCodePath { get; set; }
        /// <summary>
        /// 二维码链接地址
        /// </summary>
        public string QRCodeUrl { get; set; }

        /// <summary>
        /// 点餐方式(0:PC端(点餐机)，1:小程序，2：非小程序首次微信扫码关注,3重新生成)
        /// </summary>
        public int Pattern { get; set; }

        /// <summary>
        /// 桌ID
        /// </summary>
        public string RoomID { get; set; }

        /// <summary>
        /// 生成方式：0：人工生成，1：系统生成）
        /// </summary>
        public int GenerateType { get; set; }
    }
}
