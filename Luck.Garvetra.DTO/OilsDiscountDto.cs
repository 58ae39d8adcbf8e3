using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 油品特殊折扣DTO
    /// </summary>
    public class OilsDiscountDto
    {
        /// <summary>
        /// 油品特殊折扣ID
        /// </summary>
        public string SpecialDiscountID { get; set; }

        /// <summary>
        /// 0=按订单满足金额，1=按消费数量
        /// </summary>
        public int ConsumType { get; set; }

        /// <summary>
        /// 满额或满量金额 不设置传0
        /// </summary>
        public decimal ConsumMoney { get; set; }

        /// <summary>
        /// 赠送积分类型 0=按消费金额X倍，1=固定积分数 不支持赠送积分传0
        /// </summary>
        public int PointType { get; set; }

        /// <summary>
        /// 赠送积分数量 不支持赠送积分传0
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 加油价格
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// 是否可以进行限时改价 0=否，1=是
        /// </summary>
        public int IsTimeLimitPriceChange { get; set; }
        /// <summary>
        /// 是否可以享受会员折扣 0=否，1=是
        /// </summary>
        public int IsEnjoyDiscount { get; set; }

        /// <summary>
        /// 是否可以享受活动 0=否，1=是
        /// </summary>
        public int IsEnjoyActivity { get; set; }

        /// <summary>
        /// 是否可以使用优惠券 0=否，1=是
        /// </summary>
        public int IsEnjoyCoupon { get; set; }

        /// <summary>
        /// 消费条件阀值 建议最小0.01
        /// </summary>
        public decimal ConsumThreshold { get; set; }

        /// <summary>
        /// 支付方式：0=不指定
        /// </summary>
        public int PaymentWay { get; set; }

        /// <summary>
        /// 支付方式，按逗号分割
        /// </summary>
        public string PaymentCodeStr { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 会员等级级别
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 加油商品ID
        /// </summary>
        public string OilGoodID { get; set; }
        /// <summary>
        /// 加油枪ID
        /// </summary>
        public string OilID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 满足升数类型：0=不限制，1=按单次加油大于
        /// </summary>
        public int ThresholdType { get; set; }
    }

    /// <summary>
    /// 油品特殊折扣DTO-特殊折扣
    /// </summary>
    public class OilsDiscountOutDto : OilsDiscountDto
    {
        /// <summary>
        /// 特殊折扣消费金额集合
        /// </summary>
        public List<OilsDiscountDto> SpecialDiscountList { get; set; }
    }
}
