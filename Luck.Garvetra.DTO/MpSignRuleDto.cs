using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Check-in rule; the consecutive-day rules are carried as a string in ContinuitySignRule.
    /// </summary>
    public class MpSignRuleDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public Byte IsOpen { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 每日一签
        /// </summary>
        public int IsDaySign { get; set; }
        /// <summary>
        /// 签到赠送积分（每日一签积分）
        /// </summary>
        public decimal SignPoint { get; set; }
        /// <summary>
        /// 是否连续签到
        /// </summary>
        public Byte IsContinuitySign { get; set; }
        /// <summary>
        /// 连续签到规则
        /// </summary>
        public string ContinuitySignRule { get; set; }
        /// <summary>
        /// 签到规则
        /// </summary>
        public string SignRule { get; set; }
    }
    /// <summary>
    /// One consecutive-day reward tier: the day count, with optional points and coupons.
    /// </summary>
    public class ContinuitySignRuleDto
    {
        /// <summary>
        ///  连续签到天数
        /// </summary>
        public string ContinuityDay { get; set; }
        /// <summary>
        /// 连续签到奖励积分
        /// </summary>
        public decimal? RewardPoint { get; set; }
        /// <summary>
        /// 连续签到奖励优惠券（填优惠券名称）
        /// </summary>
        public List<ConponList> ConponList { get; set; }

        /// <summary>
        /// Integer view of ContinuityDay, which is stored as text; any value that cannot be parsed
        /// reads as 0.
        /// </summary>
        public int ContinuityDayInt
        {
            get
            {
                int d = 0;
                // A failed parse leaves d at 0, so null, empty or non-numeric text such as "7天"
                // gives 0 days instead of throwing.
                int.TryParse(ContinuityDay, out d);
                return d;
            }
        }
    }
    /// <summary>
    /// A coupon and the quantity a reward tier grants.
    /// </summary>
    public class ConponList {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 优惠券名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 优惠券数量
        /// </summary>
        public int Qty { get; set; }
    }
}
