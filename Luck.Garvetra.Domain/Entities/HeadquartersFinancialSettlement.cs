/*
 * Holds one group-level settlement row with a string Id from EntityBase, plus account type,
 * amount, shop, bill code, a revoke flag, and company and enterprise identifiers.
 */
using Luck.Common.Core;
using SqlSugar;

namespace Luck.Garvetra.Domain.Entities
{
    // 集团财务结算实体类
    public class HeadquartersFinancialSettlement : EntityBase<string>
    {
        public int AccountType { get; set; }
        /// <summary>
        /// Decimal amount recorded for this settlement row.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        public string ConsumeShopId { get; set; }
        // 创建时间
        public long CreateTime { get; set; }
        // 单据编号
        public string BillCode { get; set; }
        // 撤销标识
        public int IsRevoke { get; set; }
        // 公司标识
        public string CompID { get; set; }
        // 企业ID
        public string Yid { get; set; }
    }
}
