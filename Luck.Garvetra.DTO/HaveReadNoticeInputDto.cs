namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 用户已阅公告记录输入
    /// </summary>
    public class HaveReadNoticeInputDto
    {
        /// <summary>
        /// 已阅读的公告ID
        /// </summary>
        public int NoticeID { get; set; }
    }
}
