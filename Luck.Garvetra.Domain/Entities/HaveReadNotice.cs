namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 公告阅读记录: the notice a user (CreateUid) has read.
    /// </summary>
    public class HaveReadNotice : GarvetraCreateEntityBase
    {
        public int NoticeID { get; set; }
    }
}
