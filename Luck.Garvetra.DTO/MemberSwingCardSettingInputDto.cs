/*
 * Carries one swing-card setting: a title, a validity type with long start and end times, points
 * per swing, swing count, interval, and a level limit given as a way code and a string.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员刷卡设置录入
    /// </summary>
    public class MemberSwingCardSettingInputDto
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
    }
}
