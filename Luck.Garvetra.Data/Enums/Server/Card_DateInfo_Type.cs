namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// Names repeat the card date type strings, so keep their spelling. The implicit default 0 is
    /// DATE_TYPE_FIX_TIME_RANGE, so an unset value reads as a fixed date range.
    /// </summary>
    public enum Card_DateInfo_Type
    {
        /// <summary>
        /// 固定日期区间
        /// </summary>
        DATE_TYPE_FIX_TIME_RANGE,
        /// <summary>
        /// 固定时长（自领取后按天算）
        /// </summary>
        DATE_TYPE_FIX_TERM,
        /// <summary>
        /// 永久
        /// </summary>
        DATE_TYPE_PERMANENT,
    }

}
