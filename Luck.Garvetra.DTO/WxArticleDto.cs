namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 微文章保存及详情，Id 为空时新增
    /// </summary>
    public class WxArticleDto
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        /// <summary>
        /// 文章内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 文章类型 1 新闻 2 视频
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// 封面图片
        /// </summary>
        public string UrlImage { get; set; }

        /// <summary>
        /// 概述
        /// </summary>
        public string Synopsis { get; set; }

        /// <summary>
        /// 栏目ID
        /// </summary>
        public string ArticleCategoryId { get; set; }

        public int Sort { get; set; }
    }
}
