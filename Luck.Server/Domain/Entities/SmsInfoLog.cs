using System;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// Balance change record for an SMS account; After should equal Original plus Change.
    /// </summary>
    public class SmsInfoLog
    {
        public int ID { get; set; }

        //短信通用设置
        public string SmsNumber { get; set; }

        /// <summary>
        /// 操作前的条数
        /// </summary>
        public int Original { get; set; }

        /// <summary>
        /// 修改数量
        /// </summary>
        public int Change { get; set; }

        /// <summary>
        /// 操作后的条数
        /// </summary>
        public int After { get; set; }

        /// <summary>
        /// Set when the change is logged, not when a payment is made.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// Per-shop summary row for exports; totalnum is a string, so sorting or summing needs parsing.
    /// </summary>
    public class SmsInfoLogOutputDto
    {
        /// <summary>
        /// 加盟商ID
        /// </summary>
        public string uShopID { get; set; }

        /// <summary>
        /// Total count for the shop, kept as text.
        /// </summary>
        public string totalnum { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
    }
}
