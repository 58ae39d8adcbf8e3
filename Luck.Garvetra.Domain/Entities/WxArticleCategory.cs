/*
 * Holds an article category; IsShow and Sort are plain ints, and the class has no logic of its
 * own.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微文章类别 (wx_article_category).
    /// </summary>
    public class WxArticleCategory : GarvetraCreateEntityBase
    {
        public string Description { get; set; }
        public string Image { get; set; }
        public int IsShow { get; set; }
        public int Sort { get; set; }
        public string Title { get; set; }
    }
}
