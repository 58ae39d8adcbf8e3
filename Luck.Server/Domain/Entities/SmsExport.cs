namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// Export row per shop; totalnum is text, so numeric ordering needs conversion.
    /// </summary>
    public class SmsExport
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public string totalnum { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        public string uShopID { get; set; }
    }
}
