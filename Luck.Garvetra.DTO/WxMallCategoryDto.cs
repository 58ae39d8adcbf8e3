/*
 * Defines four shapes for article categories: a full record, an Id and Title option item, the same
 * item plus IsShow, and a list row with a description and an image but no Sort or IsShow.
 */
using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 公众号分类输出对像
    /// </summary>
    public class WxArticleCategoryDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public int Sort { get; set; }
        public int IsShow { get; set; }
    }

    /// <summary>
    /// 公众号分类维度输出对像
    /// </summary>
    public class WxArticleCategoryOptionItemDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// 公众号分类维度输出对像
    /// </summary>
    public class WxArticleCategoryOptionItemsDto
    {
        /// <summary>
        /// Differs from WxArticleCategoryOptionItemDto only by the int IsShow.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; set; }
        public int IsShow { get; set; }
    }

    /// <summary>
    /// 公众号列表输出对像
    /// </summary>
    public class WxArticleCategoryListDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
    }
}
