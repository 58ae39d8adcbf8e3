/*
 * Generic pair holder; the constructor sets both parts, but they stay writable afterward.
 */
namespace Luck.Server.Application
{
    /// <summary>
    /// 一对结果：短信产品与它的在线支付记录，一起作为查询结果返回
    /// </summary>
    public class ProductAndPayLog<TProduct, TPayLog>
    {
        /// <summary>
        /// Neither argument is checked, so a null is stored as given.
        /// </summary>
        public ProductAndPayLog(TProduct product, TPayLog payLog)
        {
            Product = product;
            PayLog = payLog;
        }

        public TProduct Product { get; set; }

        public TPayLog PayLog { get; set; }
    }
}
