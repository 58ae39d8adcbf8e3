namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 微文章列表行
    /// </summary>
    public class WxArticleListDto
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        /// <summary>
        /// 文章类型 1 新闻 2 视频
        /// </summary>
        public int TypeId { get; set; }
    }
}
