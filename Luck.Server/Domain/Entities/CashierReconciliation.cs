using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 合并统计-收银台对账
    /// </summary>
    public class CashierReconciliation
    {
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 员工Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 员工姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 现金收款
        /// </summary>
        public string sumDiscountPrice { get; set; } 
        /// <summary>
        /// 会员卡支付
        /// </summary>
        public string sumStoredValue { get; set; } 
        /// <summary>
        /// 退款金额
        /// </summary>
        public string sumRefundAmount { get; set; }
    }
}
