using Luck.Garvetra.DTO.Venue;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One venue line of an order. Amounts are decimal, start, end and billing times are long, and
    /// ChargesType selects the billing mode (0 normal, 1 timed, 2 duration, 3 count). IsPay and
    /// IsPoint are 0/1 flags. CompID is an int while the other IDs are strings, so it cannot be
    /// compared directly with string shop IDs. RefundableQty is decimal here, so partial quantities
    /// can remain refundable. Price and Specials are the venue's list price and special price, and
    /// CostPrice and CostMemPrice are the business list price and the business member price.
    /// ComboID is set when the line comes from a timed membership card top-up. MainID ties a
    /// secondary venue to its main venue.
    /// </summary>
    public class OrderVenueDetailDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        public string OrderCode { get; set; }
        /// <summary>
        /// 业态对象订单号
        /// </summary>
        public string VenueID { get; set; }
        /// <summary>
        /// 业务对象名称
        /// </summary>
        public string VenueName { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 特价
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 实际计算金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 实际得到积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 所属分店ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 优惠券金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 剩余可退数量
        /// </summary>
        public decimal RefundableQty { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 主场地ID
        /// </summary>
        public string MainID { get; set; }

        /// <summary>
        /// 毛利
        /// </summary>
        public decimal Profit { get; set; }

        /// <summary>
        /// 是否允许积分
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 积分百分比
        /// </summary>
        public decimal PointPercent { get; set; }

        /// <summary>
        /// 收费类型 0普通 1分时 2时长 3计次
        /// </summary>
        public int ChargesType { get; set; }
        /// <summary>
        /// 累计时长
        /// </summary>
        public long HaveTime { get; set; }
        /// <summary>
        /// 套餐 由分时会员卡充值而来
        /// </summary>
        public string ComboID { get; set; }
        /// <summary>
        /// 计费时间
        /// </summary>
        public long BillingTime { get; set; }
        /// <summary>
        /// 是否已付款
        /// </summary>
        public int IsPay { get; set; }
        /// <summary>
        /// 业务原价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 业务会员价
        /// </summary>
        public decimal CostMemPrice { get; set; }

    }
    /// <summary>
    /// 转台输入类
    /// </summary>
    public class OrderVenueDetailIDDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }
    /// <summary>
    /// Per-venue view used when opening, switching or closing a table. VenueStatus is 0 normal, 1
    /// switched, 2 closed, and IsMainVenue is 1 only for the main venue, to which the others point
    /// through MainID. OtherMainID lists further main venue IDs joined by semicolons, for example
    /// "A;B" for two of them, so an ID must not contain ';'. ChargesType (int, 0 to 3) is the
    /// billing mode, while ChargeType (string, "1" free, "2" auto-pay, "3" manual checkout) is a
    /// separate setting, and the two must not be swapped. HaveTime is a long accumulated duration.
    /// TotalMinutes is a double used in the room-fee breakdown, so it can hold part minutes, for
    /// example 90.5. IsOverTime is 1 once the venue has run past its time.
    /// </summary>
    public class OrderVenueDetailPartDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 主场地ID
        /// </summary>
        public string MainID { get; set; }
        /// <summary>
        /// 场地ID
        /// </summary>
        public string VenueID { get; set; }
        /// <summary>
        /// 场地名称
        /// </summary>
        public string VenueName { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 特价
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 场地状态 0-正常 1-转台 2-关闭
        /// </summary>
        public int VenueStatus { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 是否主场地 0否1是
        /// </summary>
        public int IsMainVenue { get; set; }
        /// <summary>
        /// 商品清单
        /// </summary>
        public List<VenueGoodsDto> VenueGoodsList { get; set; }

        /// <summary>
        /// 收费类型 0普通 1分时 2时长 3计次
        /// </summary>
        public int ChargesType { get; set; }
        /// <summary>
        /// 累计时长
        /// </summary>
        public long HaveTime { get; set; }

        /// <summary>
        /// 累计时间分钟数  房费详情计费明细中添加字段表示
        /// </summary>
        public double TotalMinutes { get; set; }

        /// <summary>
        /// 是否已付款 0否1是
        /// </summary>
        public int IsPay { get; set; }

        /// <summary>
        /// 计费时间
        /// </summary>
        public long BillingTime { get; set; }
        /// <summary>
        /// 其他主场ID用分号隔开
        /// </summary>
        public string OtherMainID { get; set; }

        /// <summary>
        /// 业务原价
        /// </summary>
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 业务会员价
        /// </summary>
        public decimal CostMemPrice { get; set; }

        /// <summary>
        /// 场地订单明细id
        /// </summary>
        public string OrderVenueId { get; set; }

        /// <summary>
        /// 是否超时 1 超时 0 正常
        /// </summary>
        public int IsOverTime { get; set; }

        /// <summary>
        /// 计费类型 1 免费模式 2 自动付款 3 手动买单
        /// </summary>
        public string ChargeType { get; set; }

        /// <summary>
        /// 计时规则
        /// </summary>
        public VenueTimeRuleInfoDto TimeRule { get; set; }
    }
    /// <summary>
    /// Goods attached to a venue. PointType holds the point percentage that other DTOs call
    /// PointPercent. SpecsType is 0 with no spec, 1 when the spec takes part in the discount and 2
    /// when it does not. IsModify and HasNormalGoods are 0/1 flags, and Staffs carries the
    /// commission staff for this item.
    /// </summary>
    public class VenueGoodsDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品类型（0-交易项目；1-产品；2-套餐；3-油品）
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
        /// 商品原价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 商品特价
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 是否允许积分
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 积分百分比
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 允许最低打折百分比
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 是否允许打折
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 可抵扣积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClass { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 可销售数量）
        /// </summary>
        public decimal StockNum { get; set; }
        /// <summary>
        /// 是否可以修改数量
        /// </summary>
        public int IsModify { get; set; }

        /// <summary>
        /// 规格类型（0：无规格，1；有规格参与折扣，2：有规格不参与折扣）
        /// </summary>
        public int SpecsType { get; set; }

        /// <summary>
        /// 规格代号
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 规格Id
        /// </summary>
        public string SpecsId { get; set; }

        /// <summary>
        /// 是否含有普通商品（0:不包含，1：包含）
        /// </summary>
        public int HasNormalGoods { get; set; }

        /// <summary>
        /// 开单员工
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// 支付信息输出类
    /// </summary>
    public class VenuePayMoneyInfoDto
    {
        /// <summary>
        /// 明细ID
        /// </summary>
        public string DetailID { get; set; }

        /// <summary>
        /// 场地ID
        /// </summary>
        public string VenueID { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 积分
        /// </summary>
        public decimal TotalPoint { get; set; }

        /// <summary>
        /// 收费类型 0普通 1分时 2时长 3计次
        /// </summary>
        public int ChargesType { get; set; }

        /// <summary>
        /// 是否已付款 0否1是
        /// </summary>
        public int IsPay { get; set; }

        /// <summary>
        /// 场地订单明细id
        /// </summary>
        public string OrderVenueId { get; set; }
        /// <summary>
        /// 计时规则
        /// </summary>
        public VenueTimeRuleInfoDto TimeRule { get; set; }
    }
}
