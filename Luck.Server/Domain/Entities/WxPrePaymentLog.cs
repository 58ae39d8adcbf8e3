/*
 * Logs one prepayment: company, out trade number, bill type and code, member and OpenID, a decimal
 * amount and a detail string.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class WxPrePaymentLog : EntityBase
    {
        public int CompID { get; set; }

        public string OutTradeNo { get; set; }

        public int BillType { get; set; }

        public string BillCode { get; set; }

        public string MemID { get; set; }

        public string OpenID { get; set; }

        public decimal PayMoney { get; set; }

        public string Detail { get; set; }
    }
}
