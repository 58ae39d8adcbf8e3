namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Number of waiting tickets in one queue category.
    /// </summary>
    public class ChowlineOrderCountDto
    {
        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassifyId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
    }

    /// <summary>
    /// Paged search of a user's queue tickets by keyword and OpenId.
    /// </summary>
    public class SearchChowlineOrderDto
    {
        /// <summary>
        /// 关键词
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// openid
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// 分页数量
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public int Page { get; set; }
    }

    /// <summary>
    /// Paged list of the tickets in one queue category.
    /// </summary>
    public class SearchChowlineOrderListDto
    {
        /// <summary>
        /// 分类Id
        /// </summary>
        public string ClassifyId { get; set; }
        /// <summary>
        /// 分页数量
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 页码
        /// </summary>
        public int Page { get; set; }
    }
    /// <summary>
    /// Opening window as a pair of long timestamps.
    /// </summary>
    public class OperateTimeDto
    {
        /// <summary>
        /// Start of the window.
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// End of the window.
        /// </summary>
        public long EndTime { get; set; }
    }
    /// <summary>
    /// 排号历史DTO
    /// </summary>
    public class ChowlineOrderHistoryDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int PeopleCount { get; set; }
        /// <summary>
        /// 排队号
        /// </summary>
        public string ChowlineNo { get; set; }

        /// <summary>
        /// 用餐时间
        /// </summary>
        public long EatTime { get; set; }

        /// <summary>
        /// 出餐时间
        /// </summary>
        public long OutTime { get; set; }

        /// <summary>
        /// 挂号时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 等待时间
        /// </summary>
        public int WaitTime { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassifyId { get; set; }
    }

    /// <summary>
    /// Short queue ticket: number, party size and expected wait.
    /// </summary>
    public class ChowlineOrderDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int PeopleCount { get; set; }
        /// <summary>
        /// 排队号
        /// </summary>
        public string ChowlineNo { get; set; }

        /// <summary>
        /// 等待时间
        /// </summary>
        public int WaitTime { get; set; }
    }

    /// <summary>
    /// Data printed on a queue ticket. CreateTime is already a formatted string, and Qrcode holds
    /// the mini-program code image data.
    /// </summary>
    public class ChowlineOrderTicketDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 排队号
        /// </summary>
        public string ChowlineNo { get; set; }
        /// <summary>
        /// 类型名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 人数
        /// </summary>
        public int PeopleCount { get; set; }

        /// <summary>
        /// 排队量
        /// </summary>
        public int BeforeOrderCount { get; set; }
        /// <summary>
        /// 挂号时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 小程序码
        /// </summary>
        public string Qrcode { get; set; }
        /// <summary>
        /// 小票内容
        /// </summary>
        public string TicketContent { get; set; }
    }

    /// <summary>
    /// 排号订单日志DTO
    /// </summary>
    public class ChowlineOrderLogDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 排队号
        /// </summary>
        public string ChowlineNo { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassifyName { get; set; }

        /// <summary>
        /// 用餐时间
        /// </summary>
        public long EatTime { get; set; }

        /// <summary>
        /// 出餐时间
        /// </summary>
        public long OutTime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

    }
}
