/*
 * Plain data holder for one count-card row; ids are strings, counts and amounts are decimals, and
 * nothing is validated.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 会员计次卡（旧系统 tbl_cardbycount）；EffectiveDays 为从 CreateTime 起的有效天数，0 为不限
    /// </summary>
    public class JJK_CardByCountInfo
    {
        public string Id { get; set; }
        public string BillCode { get; set; }
        public string MemID { get; set; }
        public string GoodsID { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal TotalNum { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal Number { get; set; }
        public int EffectiveDays { get; set; }
        public string ShopID { get; set; }
        /// <summary>
        /// Kept as a string, so it has to be parsed before EffectiveDays can be counted from it.
        /// </summary>
        public string CreateTime { get; set; }
    }
}
