/*
 * Returns a stored swing-card setting. It has the same fields as MemberSwingCardSettingInputDto,
 * then shop and company ids, a delete flag, audit fields for create, modify and delete, and
 * LimitLevelName.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员刷卡设置返回
    /// </summary>
    public  class MemberSwingCardSettingPageDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int ValidType { get; set; }
        public long ValidStartTime { get; set; }
        public long ValidEndTime { get; set; }
        public int SwingCardPoint { get; set; }
        public int SwingTimes { get; set; }
        public int IntervalTime { get; set; }
        public int LimitLevelWay { get; set; }
        public string LimitLevel { get; set; }
        public string ShopID { get; set; }
        public int CompID { get; set; }
        public int IsDelete { get; set; }
        public string CreateUid { get; set; }
        /// <summary>
        /// Audit times are long values, like ValidStartTime and ValidEndTime.
        /// </summary>
        public long CreateTime { get; set; }
        public long ModifyTime { get; set; }
        public string ModifyUid { get; set; }
        public long DeleteTime { get; set; }
        public string DeleteUid { get; set; }

        public string LimitLevelName { get; set; }
    }
}
