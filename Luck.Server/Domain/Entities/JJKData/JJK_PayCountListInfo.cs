/*
 * Holds one item line of a count-card top-up: goods, quantity, unit price and total, with BillCode
 * grouping lines under one bill and name fields for company, shop and operator. There is no
 * constructor, so strings start null and numbers zero.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// (记录 会员充次卡) 
    /// </summary>
    public class JJK_PayCountListInfo
    {
        public string Id { get; set; }
        /// <summary>
        /// 充次单号
        /// </summary>
        public string BillCode { get; set; }
        public string GoodsID { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// TotalMoney is stored, not computed, so whoever fills it keeps it in step with Qty and
        /// Price, e.g. Qty 3 at Price 20 gives 60.
        /// </summary>
        public decimal TotalMoney { get; set; }
        public int CompID { get; set; }
        public string Staff { get; set; }
        public string MasterName { get; set; }
        public string CompName { get; set; }
        public string ShopName { get; set; }
        public string MasterID { get; set; }
        public string ShopID { get; set; }
        public string MemID { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// CreateTime is a string, so sorting or comparing it depends on the format the writer
        /// used.
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 有效天数
        /// </summary>
        public int EffectiveDays { get; set; }
        public string OnlineUserKey { get; set; }
    }
}
