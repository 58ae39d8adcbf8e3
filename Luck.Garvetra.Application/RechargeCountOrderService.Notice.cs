using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public partial class RechargeCountOrderService
    {
        /// <summary>
        /// The remarks of the member's count-recharge notices (template HYXCTZ), one notice per
        /// count item recharged: its name, the counts added and, when it has one, the last day it
        /// may be used.
        /// </summary>
        private List<string> GetRechargeCountListInfo(List<RechargeCountDetail> details, MemCard member)
        {
            return details.Select(p => string.Format("{0}充值{1}次{2}", p.GoodsName, p.Number.RemoveZeroNum(),
                p.PassDate > 0 ? "，有效期至" + (p.PassDate > 99999999 ? p.PassDate / 1000000 : p.PassDate) : "")).ToList();
        }
    }
}
