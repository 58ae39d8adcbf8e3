/*
 * One point change record for a member, with the balance before, the change and the balance after,
 * plus bill code, type, description, shop and time.
 */
using Newtonsoft.Json;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员积分变动记录
    /// </summary>
    public class WxPointLogDto
    {
        public string Id { get; set; }
        public string BillCode { get; set; }
        public string MemID { get; set; }
        public decimal StartPoint { get; set; }
        public decimal ChangePoint { get; set; }
        public decimal EndPoint { get; set; }
        public int PointType { get; set; }
        public string ChangeInfo { get; set; }
        /// <summary>
        /// Newtonsoft.Json skips ShopID when writing and reading, so the JSON carries only
        /// ShopName.
        /// </summary>
        [JsonIgnore]
        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public long CreateTime { get; set; }
    }
}
