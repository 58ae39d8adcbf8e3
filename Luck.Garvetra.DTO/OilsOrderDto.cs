/*
 * Defines the data shapes for fuel orders: the oil bill sent in, its detail lines and giveaways,
 * the detail rows sent back, a price lookup filter, and report search and row types. OilsOrderDto
 * inherits the payment, staff, activity and coupon lists of ConsumeBillBaseDto and adds the order
 * header, lines, giveaways and price info. Each detail line inherits the goods fields of
 * OrderDetailBaseDto. Only the detail line constructor holds logic: it stamps each line with a
 * fresh GID.
 */
using System;
using System.Collections.Generic;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;
using System.ComponentModel;
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Masterid and DaughterID hold separate card references next to the order header. An
    /// APIVersionNumber left out of the input stays 0, the int default.
    /// </summary>
    public class OilsOrderDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 订单总数据
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// 油品详情数据
        /// </summary>
        public List<OilsOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// 油品赠送数据
        /// </summary>
        public List<OilsGiveawayInfoDto> GiveawayList { get; set; }

        /// <summary>
        /// 油品价格信息
        /// </summary>
        public OilsDiscountDto OilsDiscountInfo { get; set; }

        /// <summary>
        /// 交易密码
        /// </summary>
        public string MemberPwd { get; set; }

        /// <summary>
        /// 母卡会员ID
        /// </summary>
        public string Masterid { get; set; }

        /// <summary>
        /// 自助预充值单ID
        /// </summary>
        public string SelfpayId { get; set; }
        /// <summary>
        /// 子卡ID
        /// </summary>
        public string DaughterID { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }

        /// <summary>
        /// 加油站定制版本
        /// </summary>
        public int APIVersionNumber { get; set; }

        /// <summary>
        /// OpenID
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }


    /// <summary>
    /// Giveaway line as received. GiveawayNum is decimal, so a fractional amount such as 0.5 can be
    /// held. It has no Id or Images; only the output shape below carries those.
    /// </summary>
    public class OilsGiveawayInfoDto
    {
        public string GoodsID { get; set; }
        public int GoodsType { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal GiveawayNum { get; set; }
    }
    /// <summary>
    /// Giveaway line as returned: the same fields as OilsGiveawayInfoDto plus Id and Images, so
    /// mapping from the input shape leaves those two null until they are set.
    /// </summary>
    public class OilsGiveawayInfoOutputDto
    {
        public string Id { get; set; }
        public string GoodsID { get; set; }
        public int GoodsType { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal GiveawayNum { get; set; }
        public string Images { get; set; }
    }

    /// <summary>
    /// 油品订单详情
    /// </summary>
    public class OilsOrderDetailInputDto : OrderDetailBaseDto
    {
        /// <summary>
        /// Runs before any property setter, so an object initializer or deserializer that supplies
        /// GID replaces this value. Otherwise every new line gets a distinct GID, even when two
        /// lines share the same GoodsID and OilGunID.
        /// </summary>
        public OilsOrderDetailInputDto()
        {
            GID = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// 折扣优惠
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 优惠卷折扣优惠
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 提成信息
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 油枪ID
        /// </summary>
        public string OilGunID { get; set; }
        /// <summary>
        /// 油枪编号
        /// </summary>
        public string OilGunNum { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// Per-line identifier from the constructor, in the default Guid.ToString() form: 32 hex
        /// digits in hyphenated 8-4-4-4-12 groups, 36 characters in all.
        /// </summary>
        public string GID { get; set; }

    }
    /// <summary>
    /// 油品订单明细输出对象
    /// </summary>
    public class OilsOrderDetailOutputDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 油品ID 对应商品ID
        /// </summary>
        public string OilsID { get; set; }
        /// <summary>
        /// 油枪ID
        /// </summary>
        public string OilGunID { get; set; }
        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilGunNum { get; set; }
        /// <summary>
        /// 油品名
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 成交价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Only this output row carries Unit; neither the input detail line nor OrderDetailBaseDto
        /// has one.
        /// </summary>
        public string Unit { get; set; }


    }
    /// <summary>
    /// 油品价格体系查询过滤对象
    /// </summary>
    public class OilsDiscountFilter
    {
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }
        
        /// <summary>
        /// 油品ID
        /// </summary>
        public string OilGoodID { get; set; }
    }
    /// <summary>
    /// Report form of a detail line. Price, quantity and total are strings here, unlike the
    /// decimals in OilsOrderDetailOutputDto, so the values are formatted before being placed in it.
    /// </summary>
    public class OilsOrderDetailReportDto
    {
        [Description("油枪")]
        public string OilGunNum { get; set; }

        [Description("油品名称")]
        public string GoodsName { get; set; }

        [Description("折后单价")]
        public string DiscountPrice { get; set; }

        [Description("商品数量")]
        public string Number { get; set; }

        /// <summary>
        /// TotalMoney is text as well, so summing a column of these rows means parsing the values
        /// back to decimal.
        /// </summary>
        [Description("总金额")]
        public string TotalMoney { get; set; }
    }
    /// <summary>
    /// The consumption time range is given as long values in STime and ETime, the same type the
    /// order CreateTime uses.
    /// </summary>
    public class OrderOilReportSearchDto
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 油品ID
        /// </summary>
        public string OilsID { get; set; }

        /// <summary>
        /// 油品类型
        /// </summary>
        public string OilsClassID { get; set; }

        /// <summary>
        /// 油枪ID
        /// </summary>
        public string OilsGunID { get; set; }

        /// <summary>
        /// 会员级别
        /// </summary>
        public string MemLevel { get; set; }

        /// <summary>
        /// 客户类型
        /// </summary>
        public string CustomerType { get; set; }
        public string ShopId { get; set; }
        /// <summary>
        /// 消费开始时间
        /// </summary>
        public long STime { get; set; }
        /// <summary>
        /// 消费结束时间
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// 母卡会员ID
        /// </summary>
        public string MasterId { get; set; }
    }
    /// <summary>
    /// One row of the oil order report. Most money columns are strings, while SingleAmount,
    /// ZeroAmount, ActivityAmount and CouponAmount are decimals, so code filling a row turns only
    /// some amounts into text.
    /// </summary>
    public class OrderOilsReportDto
    {
        [Description("订单编号")]
        public string Id { get; set; }

        [Description("单据编码")]
        public string BillCode { get; set; }
        [Description("车牌号")]
        public string PlateNumber { get; set; }
        [Description("会员卡号")]
        public string CardID { get; set; }
        [Description("会员姓名")]
        public string CardName { get; set; }
        [Description("油品类型")]
        public string OilsClassName { get; set; }
        [Description("油品名称")]
        public string GoodsName { get; set; }
        [Description("折后价")]
        public string DiscountPrice { get; set; }
        [Description("数量")]
        public string Number { get; set; }
        [Description("油枪号")]
        public string OilGunNum { get; set; }
        [Description("订单总额")]
        public string TotalMoney { get; set; }
        /// <summary>
        /// DiscountMoney, Preferential and MemDelStatus are the only properties in this class that
        /// carry Ignore next to their Description.
        /// </summary>
        [Description("消费金额")][Ignore]
        public string DiscountMoney { get; set; }
        [Description("折扣优惠")]
        public string RebateMoney { get; set; }
        [Description("整单优惠")]
        public decimal SingleAmount { get; set; }
        [Description("抹零优惠")]
        public decimal ZeroAmount { get; set; }
        [Description("活动优惠")]
        public decimal ActivityAmount { get; set; }
        [Description("优惠券优惠")]
        public decimal CouponAmount { get; set; }
        [Description("实付金额")]
        public string PayMoney { get; set; }
        [Description("优惠金额")][Ignore]
        public string Preferential { get; set; }
        [Description("支付方式")]
        public string Payments { get; set; }
        [Description("操作员")]
        public string UserName { get; set; }
        [Description("门店")]
        public string ShopName { get; set; }
        /// <summary>
        /// CreateTime is a string here, whereas the order DTOs hold CreateTime as a long, so the
        /// time is turned into text before a row is built.
        /// </summary>
        [Description("消费时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 0正常，1已删除
        /// </summary>
        [Description("会员删除状态"), Ignore]
        public int MemDelStatus { get; set; } 

        /// <summary>
        /// 支付流水号
        /// </summary>
        [Description("支付单号")]
        public string PayContent { get; set; }
    }
}
