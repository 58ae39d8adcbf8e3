/*
 * Sign-in rule models: MpSignRuleDto has no members, and ContinuitySignRuleData ties a
 * consecutive-day count to an optional point reward and a list of coupons, each with an id, name
 * and quantity.
 */
using System.Collections.Generic;
using Luck.Server.DTO;
using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 小程序客户端- 签到配置
    /// </summary>
    public class MpSignRuleDto
    {
    }

    public class ContinuitySignRuleData
    {
        public int ContinuityDay { get; set; }
        /// <summary>
        /// Nullable, so a rule can give coupons without points.
        /// </summary>
        public decimal? RewardPoint { get; set; }
        public List<ContinuitySignRuleCouponData> ConponList { get; set; }
    }

    public class ContinuitySignRuleCouponData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Qty { get; set; }
    }
}
