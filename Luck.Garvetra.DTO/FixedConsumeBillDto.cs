namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 次卡券消费
    /// </summary>
    public class FixedConsumeBillDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 消费来源（0：门店消费，1：领款机消费）
        /// </summary>

        public int Source { get; set; }

        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 0：不走积分策略，1：走积分策略
        /// </summary>
        public int IsPass { get; set; }

        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
    /// <summary>
    /// 次卡列表
    /// </summary>
    public class FixedListDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 卡名称
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 创建时间/充值时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 消费总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 消费折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 会员头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
    }
    /// <summary>
    /// 次卡商品名称列表
    /// </summary>
    public class FixedGoodsNameListDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
    }
}
