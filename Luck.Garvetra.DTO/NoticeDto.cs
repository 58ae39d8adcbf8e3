namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 公告管理录入
    /// </summary>
    public class MpNoticeInputDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string NoticeImg { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public long NoticeTime { get; set; }
        /// <summary>
        /// 置顶
        /// </summary>
        public string IsTop { get; set; }
    }
    /// <summary>
    /// 公告管理状态
    /// </summary>
    public class MpNoticeStateDto
    {
        /// <summary>
        /// Key of the notice whose visibility changes. IsDelete -1 hides the notice and 0 shows it.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        public int IsDelete { get; set; }
    }
    /// <summary>
    /// 公告管理输出
    /// </summary>
    public class MpNoticeOutputDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string NoticeImg { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public long NoticeTime { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 置顶
        /// </summary>
        public string IsTop { get; set; }
        /// <summary>
        /// -1=删除 0=显示
        /// </summary>
        public int IsDelete { get; set; }
    }
    //商城公告DTO
    public class MpNoticeTitleDto
    {
        /// <summary>
        /// 商城公告ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title { get; set; }
    }

    //公告列表DTO
    public class MpNoticeListDto
    {
        /// <summary>
        /// 商城公告ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 公告时间
        /// </summary>
        public long NoticeTime { get; set; }
    }

    //公告详情DTO
    public class MpNoticeInfoDto
    {
        /// <summary>
        /// 商城公告ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 公告时间
        /// </summary>
        public long NoticeTime { get; set; }
        /// <summary>
        /// 公告内容
        /// </summary>
        public string Content { get; set; }
    }
}
