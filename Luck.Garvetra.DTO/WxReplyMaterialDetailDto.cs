/*
 * Carries one graphic-text reply material's details as a plain data object with no logic, for
 * showing it.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 图文素材详情
    /// </summary>
    public class WxReplyMaterialDetailDto
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        /// <summary>
        /// 封面图片
        /// </summary>
        public string CoverImage { get; set; }

        /// <summary>
        /// 正文是否显示封面
        /// </summary>
        public int IsShowCover { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Synopsis { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// CreateTime is held as a long number, unlike the text CreateTime of WxArticleItemDto.
        /// </summary>
        public long CreateTime { get; set; }
    }
}
