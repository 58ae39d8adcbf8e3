namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员标签详情
    /// </summary>
    public class MarketingMemTagDto
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        ///    标签名称
        /// </summary>
        public string TagName { get; set; }
        /// <summary>
        ///    标签颜色
        /// </summary>
        public string TagColor { get; set; }
        /// <summary>
        ///    是否启用累计消费金额
        /// </summary>
        public byte IsCumulativeAmount { get; set; }
        /// <summary>
        ///    是否启用单笔消费金额
        /// </summary>
        public byte IsSingleAmount { get; set; }
        /// <summary>
        ///    是否启用累计充值金额
        /// </summary>
        public byte IsCumulativeRecharge { get; set; }
        /// <summary>
        ///    是否启用累计消费次数
        /// </summary>
        public byte IsCumulativeNumber { get; set; }
        /// <summary>
        ///    累计消费金额
        /// </summary>
        public decimal CumulativeAmount { get; set; }
        /// <summary>
        ///    单笔消费金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        ///    累计充值金额
        /// </summary>
        public decimal CumulativeRecharge { get; set; }
        /// <summary>
        ///    累计消费次数
        /// </summary>
        public int CumulativeNumber { get; set; }        
    }
    /// <summary>
    /// 列表
    /// </summary>
    public class MarketingMemTagListDto
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        ///    标签名称
        /// </summary>
        public string TagName { get; set; }
        /// <summary>
        ///    标签颜色
        /// </summary>
        public string TagColor { get; set; }
        /// <summary>
        ///    标签使用会员数量
        /// </summary>
        public int? MemCount { get; set; }
        /// <summary>
        ///    创建时间
        /// </summary>
        public long CreateTime { get; set; }
    }
    /// <summary>
    /// 标签选择
    /// </summary>
    public class MarketingMemTagShowDto
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        ///    标签名称
        /// </summary>
        public string TagName { get; set; }
    }
    /// <summary>
    /// 给会员批量标签
    /// </summary>
    public class SetMemTagDto
    {
        /// <summary>
        ///    标签ID
        /// </summary>
        public string TagId { get; set; }
        /// <summary>
        ///    会员IDs多个用逗号隔开
        /// </summary>
        public string MemIds { get; set; }
    }
    /// <summary>
    /// 会员标签
    /// </summary>
    public class MemListTagDto
    {
        /// <summary>
        /// 标签ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        ///    标签名称
        /// </summary>
        public string TagName { get; set; }
        /// <summary>
        ///    标签颜色
        /// </summary>
        public string TagColor { get; set; }
        /// <summary>
        ///    创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        ///    标签类型0手动1自动
        /// </summary>
        public int TagType { get; set; }
        /// <summary>
        ///    自动分配动作类型（0消费 1充值）
        /// </summary>
        public int ActionType { get; set; }
    }
}
