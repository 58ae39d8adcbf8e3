namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员日配置项明细
    /// </summary>
    public class MarketingRemindDto
    {
        
    }
    /// <summary>
    /// 修改会员日配置信息入参
    /// </summary>
    public class MarketingRemindInputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 提免标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 字段ID
        /// </summary>
        public string CustomFieldsID { get; set; }
        /// <summary>
        /// 提前几天提醒（入住重复使用，多个用逗号间隔）
        /// </summary>
        public string RemindDays { get; set; }
        /// <summary>
        /// 是否消息模板提醒：1，是2，否
        /// </summary>
        public int IsMessageRemind { get; set; }
        /// <summary>
        /// 是否公众号消息提醒：1，是2，否                    
        /// </summary>
        public int IsWeChatRemind { get; set; }
        /// <summary>
        /// 消息模板提醒内容（模板消息）
        /// </summary>
        public string MessageRemindContent { get; set; }
        /// <summary>
        /// 公众号提醒内容（模板消息）
        /// </summary>
        public string WeChatRemindContent { get; set; }
        /// <summary>
        /// 提醒类别（1首次未消费提醒 2再次未消费提醒 3首次未入住提醒4再次未入住提醒）
        /// </summary>
        public int RemindType { get; set; }
        /// <summary>
        /// 生效等级规则 1会员等级 2标签
        /// </summary>
        public int LimitLevelWay { get; set; }
        /// <summary>
        /// 指定会员等级/标签(用,隔开)
        /// </summary>
        public string LimitLevel { get; set; }
        /// <summary>
        /// 赠送现金金额是否启用
        /// </summary>
        public int IsGiveMoney { get; set; }
        /// <summary>
        /// 赠送现金金额(没有赠送限额则表示赠送现金金额，有赠送限额则表示赠送金额范围起始值)
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 赠送积分是否启用
        /// </summary>
        public int IsGivePoint { get; set; }
        /// <summary>
        /// 赠送积分(没有赠送限额则表示赠送积分，有赠送限额则表示赠送积分范围起始值)
        /// </summary>
        public decimal GivePoint { get; set; }
        /// <summary>
        /// 赠送优惠券是否启用
        /// </summary>
        public int IsGiveConpon { get; set; }
        /// <summary>
        /// 赠送优惠卷Code如果是支付即时券，可能会传ConponNum这是一个对象，有张数
        /// </summary>
        public string GiveConpon { get; set; }
        /// <summary>
        /// 提醒时间(小时制)
        /// </summary>
        public int RemindTime { get; set; }
        /// <summary>
        /// 会员日详细说明
        /// </summary>
        public string RemindInfo { get; set; }
    }
    /// <summary>
    /// 查询会员日配置项列表出参
    /// </summary>
    public class MarketingRemindOutputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 提免标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 生效等级
        /// </summary>
        public string JoinTerm { get; set; }
        /// <summary>
        /// 触达次数
        /// </summary>
        public string CustomFieldsTitle { get; set; }
        /// <summary>
        /// 提前几天提醒（入住重复使用，多个用逗号间隔）
        /// </summary>
        public string RemindDays { get; set; }
        /// <summary>
        /// 是否消息模板提醒：1，是2，否
        /// </summary>
        public int IsMessageRemind { get; set; }
        /// <summary>
        /// 是否公众号消息提醒：1，是2，否                    
        /// </summary>
        public int IsWeChatRemind { get; set; }
        /// <summary>
        /// 赠送权益
        /// </summary>
        public string Prize { get; set; }
    }
    /// <summary>
    /// 提醒规则阈值
    /// </summary>
    public class RuleRemindThresholdDto
    {
        /// <summary>
        /// Every threshold starts at zero and ConsumeGoodsID starts empty instead of null. This
        /// lets callers compare or concatenate values without null checks.
        /// </summary>
        public RuleRemindThresholdDto()
        {
            // Starting at 0m means an unset threshold reads as zero.
            Point = 0m;
            Money = 0m;
            TotalBuy = 0m;
            TotalPay = 0m;
            TotalPoint = 0m;
            ConsumeMoney = 0m;
            RechargeMoney = 0m;
            // Empty string instead of null, so string operations on this field do not throw.
            ConsumeGoodsID = "";
        }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        public decimal TotalBuy { get; set; }
        /// <summary>
        /// 累计支付
        /// </summary>
        public decimal TotalPay { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal ConsumeMoney { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal RechargeMoney { get; set; }
        /// <summary>
        /// 消费商品ID
        /// </summary>
        public string ConsumeGoodsID { get; set; }
    }
}
