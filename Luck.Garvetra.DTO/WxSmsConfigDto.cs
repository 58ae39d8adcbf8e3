/*
 * Small option models: article option and category items linked by ArticleCategoryId, a keywords
 * holder for reply messages, and a title and url pair for the applet function library.
 */
namespace Luck.Garvetra.DTO
{
    public class WxArticleOptionItemDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string ArticleCategoryId { get; set; }
    }

    public class WxArticleCategoryItemDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Category items add UrlImage to the fields of the option item.
        /// </summary>
        public string UrlImage { get; set; }
        public string ArticleCategoryId { get; set; }
    }

    public class ReplyMsgKeyWordsDto
    {
        public string keywords { get; set; }
    }

    public class AppletsFunctionLibraryDto
    {
        public string title { get; set; }
        public string url { get; set; }
    }
}
