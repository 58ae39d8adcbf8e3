using Luck.Common.Core;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 订单明细
    /// </summary>
    public class OrderDetailDto
    {
        /// <summary>
        /// 编码
        /// </summary>
        [System.ComponentModel.Description("商品编号")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        [System.ComponentModel.Description("商品名称")]
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品类型1商品2课程
        /// </summary>
        [System.ComponentModel.Description("商品类型")]
        public string GoodsType { get; set; }
        /// <summary>
        /// 折后单价
        /// </summary>
        [System.ComponentModel.Description("折后单价")]
        public string DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [System.ComponentModel.Description("商品数量")]
        public string Number { get; set; }

        /// <summary>
        /// 可退数量
        /// </summary>
        [System.ComponentModel.Description("可退数量")]
        public string RefundableQty { get; set; }

        /// <summary>
        /// 总计金额
        /// </summary>
        [System.ComponentModel.Description("总金额")]
        public string TotalMoney { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        [System.ComponentModel.Description("货号")]
        public string SpecsNo { get; set; }

        /// <summary>
        /// 规格信息
        /// </summary>
        [System.ComponentModel.Description("规格信息")]
        public string SpecsName { get; set; }
        /// <summary>
        /// 会员删除状态
        /// </summary>
        [System.ComponentModel.Description("会员删除状态")]
        [Ignore]
        public int MemDelStatus { get; set; }
        /// <summary>
        /// 产品删除状态
        /// </summary>
        [System.ComponentModel.Description("产品删除状态")]
        [Ignore]
        public int ProDelStatus { get; set; }

    }


    /// <summary>
    /// Order line for member views. Unlike OrderDetailDto, which stores strings for export, this
    /// keeps numbers typed (int GoodsType, decimal amounts) so callers can do arithmetic on them.
    /// </summary>
    public class MemOrderDetailDto
    {

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型 1商品 2课程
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
        /// 折后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 总计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
    }


    /// <summary>
    /// 时间商品记录点击时，返回时间价格集合；String类型不好转时分秒
    /// </summary>
    public class OrderGoodsTimePriceTimeDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 折后单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 合计(都是一个项目所以合计早已经叠加在一起了，且和数量混了)
        /// </summary>
        public decimal TotalPrice { get; set; }

        /// <summary>
        /// 1开始时间，0结束时间
        /// </summary>
        public int IsFirst { get; set; }

        /// <summary>
        /// 1暂停 0进行中
        /// </summary>
        public int IsClockStop { get; set; }
    }

    /// <summary>
    /// Merged timing and weighing entries for time-billed goods. ClockStopGoodsTimePriceTimeList
    /// holds the paused entries that are not finished, split out from the full merged list.
    /// </summary>
    public class GoodsTimeOrderPriceTime
    {
        /// <summary>
        /// 合并后所有项目的计时计重信息集合
        /// </summary>
        public List<OrderGoodsTimePriceTimeDto> AllOrderGoodsTimePriceTimeList { get; set; }

        /// <summary>
        /// 暂停未完成
        /// </summary>
        public List<OrderGoodsTimePriceTimeDto> ClockStopGoodsTimePriceTimeList { get; set; }

    }

    /// <summary>
    /// 微信端的返回实体
    /// </summary>
    public class MemWxOrderDetailDto
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 单位 或 规格信息
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 商品类型
        /// 0商品、1储值卡、2优惠包、3次卡、4押金、5会籍、6充值、7托课、8活动、9计时产品、10计重产品（和退货用的ID不一样）
        /// </summary>
        public int GoodsType { get; set; }

    }
    /// <summary>
    /// 积分扣除日志
    /// </summary>
    public class OrderLogDto
    {
    }


    /// <summary>
    /// 消费记录列表返回
    /// </summary> 
    public class MemOrderLogDto
    {
        /// <summary>
        /// Order ID; BillCode is the number shown to users. Rows for order types 2 and 4 carry
        /// negated detail types, so any code summing these rows must keep that sign rule in mind.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 订单类型
        /// 1商品订单(买商品、充值、购次卡等收现金的)  2退货订单   4余额退款单   12充次卡 13撤销充次 17划卡消费 18撤销划消
        /// 5优惠包订单（购买优惠包，需要收现金）
        /// 6次卡订单（购买次卡，不需要收现金）
        /// 9商品订单托课资料  11提取次卡  15充次卡赠送金额
        /// 10点单订单
        /// 14 优惠包退款单 16赠送金额撤销
        /// 21 积分兑换
        /// 当type为2 或者 4 时，里面的明细类型，都变成负数
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额（这里取的是在Md_OrderPay里面储存的数据，所以实付金额是不含积分抵扣的）
        /// </summary>
        public decimal TotalPoint { get; set; }

        /// <summary>
        /// 抹零金额/平台折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalNum { get; set; }


        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 活动优惠金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 支付方式明细
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 操作员名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 订单类型:1商品订单、2退货订单、 3导入商品订单、4余额退款单、 5优惠包订单、 6次卡订单、9托课资料 10点单订单 12充次卡 13撤销充 15赠送  16赠送撤销 17划卡消费 18撤销划消 20其他
        /// </summary>
        public string TypeName { get; set; }
    }





    /// <summary>
    /// 营收报表订单明细返回
    /// </summary> 
    public class OrderDetailReportDto
    {
        /// <summary>
        /// 订单Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 消费时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 抹零金额/平台折扣
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 运费
        /// </summary>
        public decimal Postage { get; set; }

        /// <summary>
        /// 活动优惠金额
        /// </summary>
        [Ignore]
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        [Ignore]
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零金额
        /// </summary>
        [Ignore]
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 订单总额
        /// </summary>
        [Ignore]
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 订单实付
        /// </summary>
        [Ignore]
        public decimal CountAmount { get; set; }

        /// <summary>
        /// 会员折扣优惠
        /// </summary>
        [Ignore]
        public decimal RebateMoney { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        [Ignore]
        public decimal SingleAmount { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 撤销时间
        /// </summary>
        public long RevokeTime { get; set; }
        /// <summary>
        /// 撤销备注
        /// </summary>
        public string RevokeRemark { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public string Payments { get; set; }

        /// <summary>
        /// 流水单编码(如果是洗水订单转为正常单的，正常单存洗水单号，为了财报中使用正常单能找到对应的流水单)
        /// </summary>
        public string WaterBillCode { get; set; }


        /// <summary>
        /// 场馆预约类订单（取预约日期）
        /// </summary>
        public List<VenueReportDto> VenueDatail { get; set; }
        /// <summary>
        /// 非油，套餐
        ///
        /// </summary>
        public List<OrderDetailDto> OrderDetail { get; set; }

        /// <summary>
        /// 油品订单
        /// </summary>
        public List<OilsOrderDetailOutputDto> OilDetail { get; set; }


        /// <summary>
        /// 计重计时订单统计(混了退货类的返回)
        /// </summary>
        public List<TimGoodsOrderDetailOutputDto> TimDetail { get; set; }
    }


    /// <summary>
    /// /消费记录列表搜索用
    /// </summary>
    public class OrderLogReportSearchDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [System.ComponentModel.Description("查询起始时间")]
        public long STime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [System.ComponentModel.Description("查询结束时间")]
        public long ETime { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [System.ComponentModel.Description("单据编号")]
        public string BillCode { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [System.ComponentModel.Description("会员卡号")]
        public string CardId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [System.ComponentModel.Description("单据类型")]
        public int OrderType { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string MemLevel { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        [System.ComponentModel.Description("门店")]
        public string ShopId { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        [System.ComponentModel.Description("支付方式")]
        public string PaymentCode { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        [System.ComponentModel.Description("操作员")]
        public string MasterId { get; set; }
    }


    /// <summary>
    /// 订单日志统计列
    /// </summary>
    public class OrderLogSumDto
    {

        /// <summary>
        /// 总计
        /// </summary>
        public decimal totalTotalMoney { get; set; }

        /// <summary>
        /// 活动优惠
        /// </summary>
        public decimal totalActivityAmount { get; set; }
        /// <summary>
        /// 整单优惠
        /// </summary>
        public decimal totalSingleAmount { get; set; }
        /// <summary>
        /// 抹零优惠
        /// </summary>
        public decimal totalZeroAmount { get; set; }

        /// <summary>
        /// 折扣优惠
        /// </summary>
        public decimal totalRebateMoney { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal totalPayMoney { get; set; }

        /// <summary>
        /// 优惠券优惠
        /// </summary>
        public decimal totalCouponAmount { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal totalNumber { get; set; }
    }

    /// <summary>
    /// 订单日志统计明细
    /// </summary> 
    public class OrderLogReportDto
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        [System.ComponentModel.Description("订单编号")]
        public string Id { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [System.ComponentModel.Description("单据编码")]
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [System.ComponentModel.Description("单据类型")]
        public string OrderType { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [System.ComponentModel.Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [System.ComponentModel.Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 所属门店
        /// </summary>
        [System.ComponentModel.Description("所属门店")]
        public string MemShopName { get; set; }

        /// <summary>
        /// 订单总额
        /// </summary>
        [System.ComponentModel.Description("订单总额")]
        public string TotalMoney { get; set; }
        /// <summary>
        /// 折扣优惠
        /// </summary>
        [System.ComponentModel.Description("折扣优惠")]
        public string RebateMoney { get; set; }
        /// <summary>
        /// 整单优惠金额
        /// </summary>
        [System.ComponentModel.Description("整单优惠")]
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 抹零优惠
        /// </summary>
        [System.ComponentModel.Description("抹零优惠")]
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 活动优惠
        /// </summary>
        [System.ComponentModel.Description("活动优惠")]
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠
        /// </summary>
        [System.ComponentModel.Description("优惠券优惠")]
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 实付金额
        /// </summary>
        [System.ComponentModel.Description("实付金额")]
        public string PayMoney { get; set; }
        /// <summary>
        /// 订单消费金额
        /// </summary>
        [System.ComponentModel.Description("消费金额")]
        [Ignore]
        public string DiscountMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        [System.ComponentModel.Description("优惠金额")]
        [Ignore]
        public string Preferential { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        [System.ComponentModel.Description("支付方式")]
        public string Payments { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        [System.ComponentModel.Description("操作员")]
        public string UserName { get; set; }


        /// <summary>
        /// 门店
        /// </summary>
        [System.ComponentModel.Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [System.ComponentModel.Description("消费时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.ComponentModel.Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 会员删除状态(1删除)
        /// </summary>
        [System.ComponentModel.Description("会员删除状态")]
        [Ignore]
        public int MemDelStatus { get; set; }
        /// <summary>
        /// 场馆预约类返回预约日期（三个预约一个日期）
        /// </summary>
        public List<VenueReportDto> VenueDatail { get; set; }

        /// <summary>
        /// 非油订单明细
        /// </summary>
        public List<OrderDetailDto> OrderDetail { get; set; }

        /// <summary>
        /// 油品订单明细
        /// </summary>
        public List<OilsOrderDetailReportDto> OilDetail { get; set; }
        /// <summary>
        /// Detail rows for timed and weighed goods. This property is plural (TimDetails) while
        /// OrderDetailReportDto uses TimDetail, so mapping between the two does not match by name.
        /// </summary>
        public List<TimGoodsOrderDetailReportDto> TimDetails { get; set; }
    }

    /// <summary>
    /// 订单商品搜索列表
    /// </summary>
    public class OrderGoodsReportSearchDto
    {

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 货号（模糊查询）
        /// </summary>
        public string SpecsNo { get; set; }
        /// <summary>
        /// 商品编码（模糊查询）
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string MemLevel { get; set; }
        /// <summary>
        /// 客户类型
        /// </summary>
        public string CustomerType { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 查询起始时间
        /// </summary>
        public long STime { get; set; }
        /// <summary>
        /// 查询结束时间
        /// </summary>
        public long ETime { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// 支付方式Code
        /// </summary>
        public string PaymentCode { get; set; }
    }



    /// <summary>
    /// 订单商品搜索列统计
    /// </summary>
    public class SumOrderGoodsDto
    {
        /// <summary>
        /// 折后单价
        /// </summary>
        public string sumDiscountPrice { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public string sumNumber { get; set; }
        /// <summary>
        /// 总计
        /// </summary>
        public string sumTotalMoney { get; set; }
        /// <summary>
        /// 电子券优惠
        /// </summary>
        public string sumCouponAmount { get; set; }
        /// <summary>
        ///  折扣优惠
        /// </summary>
        public string sumDiscountAmount { get; set; }
    }
    /// <summary>
    /// 订单商品搜索列
    /// </summary> 
    public class OrderGoodsReportDto
    {
        /// <summary>
        /// 订单明细记录
        /// </summary>
        [Ignore]
        public string OrderDetailID { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        [System.ComponentModel.Description("订单编号")]
        public string Id { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [System.ComponentModel.Description("单据编码")]
        public string BillCode { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [System.ComponentModel.Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [System.ComponentModel.Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [System.ComponentModel.Description("商品编码")]
        public string GoodsCode { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        [System.ComponentModel.Description("货号")]
        public string SpecsNo { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [System.ComponentModel.Description("商品名称")]
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品类型1商品2包月3购卡
        /// </summary>
        [System.ComponentModel.Description("商品类型")]
        public string GoodsType { get; set; }

        /// <summary>
        /// 规格类型
        /// </summary>
        [System.ComponentModel.Description("规格类型")]
        public string SpecsType { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [System.ComponentModel.Description("规格")]
        public string SpecsName { get; set; }

        /// <summary>
        /// 规格属性
        /// </summary>
        [Ignore]
        public string SpecsDetail { get; set; }
        /// <summary>
        /// 折后价
        /// </summary>
        [System.ComponentModel.Description("折后价")]
        public string DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [System.ComponentModel.Description("数量")]
        public string Number { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        [System.ComponentModel.Description("合计")]
        public string TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        [System.ComponentModel.Description("优惠金额")]
        public string PrefMoney { get; set; }

        /// <summary>
        /// 实付金额
        /// </summary>
        [System.ComponentModel.Description("实付金额")]
        public string PaidMoney { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [System.ComponentModel.Description("操作员")]
        public string UserName { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        [Ignore]
        public string CreateUid { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        [Ignore]
        public string ShopID { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        [System.ComponentModel.Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 消费时间
        /// </summary>
        [System.ComponentModel.Description("消费时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 会员删除状态(1删除)
        /// </summary>
        [System.ComponentModel.Description("会员删除状态")]
        [Ignore]
        public int MemDelStatus { get; set; }
        /// <summary>
        /// 产品删除状态
        /// </summary>
        [System.ComponentModel.Description("产品删除状态")]
        [Ignore]
        public int ProDelStatus { get; set; }
        /// <summary>
        /// 是否可称重
        /// </summary>
        [Ignore]
        public int IsWeighable { get; set; }
        /// <summary>
        /// 可退数量
        /// </summary>
        [System.ComponentModel.Description("可退数量")]
        public decimal RefundableQty { get; set; }
        /// <summary>
        /// 活动优惠金额
        /// </summary>
        [System.ComponentModel.Description("优惠金额")]
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        [System.ComponentModel.Description("电子券优惠金额")]
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [System.ComponentModel.Description("备注")]
        public string Remark { get; set; }
    }


    /// <summary>
    /// 订单计时订单列表
    /// </summary>
    public class OrderTimeGoodsReportSearchDto
    {

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 商品编码（模糊查询）
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string MemLevel { get; set; }
        /// <summary>
        /// 客户类型
        /// </summary>
        public string CustomerType { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 查询起始时间
        /// </summary>
        public long STime { get; set; }
        /// <summary>
        /// 查询结束时间
        /// </summary>
        public long ETime { get; set; }
    }
}
