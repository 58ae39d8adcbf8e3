using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One check-in record, with the daily points and any consecutive-day bonus it earned.
    /// </summary>
    public class MpSignLogDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 卡名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 签到时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 送积分
        /// </summary>
        public decimal GivePoint { get; set; }
        /// <summary>
        /// 连续签到天数
        /// </summary>
        public int ContinuitySignDay { get; set; }
        /// <summary>
        /// 连续签到积分
        /// </summary>
        public decimal ContinuitySignPoint { get; set; }
        /// <summary>
        /// 优惠券信息
        /// </summary>
        public List<MpSignLogConponDto> ConponList { get; set; }
    }
    /// <summary>
    /// A coupon handed out by one check-in, linked back to that record through SignLogID.
    /// </summary>
    public class MpSignLogConponDto
    {
        /// <summary>
        /// Primary key of this coupon grant row.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 签到记录ID
        /// </summary>
        public string SignLogID { get; set; }
        /// <summary>
        /// 优惠券ID
        /// </summary>
        public string ConponID { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string ConponName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }
    }
}
