namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 群发用的一篇图文素材
    /// </summary>
    public class MultiMediaArticleDto
    {
        /// <summary>
        /// There is no parameterless constructor, so a deserializer has to bind to this one by
        /// parameter names.
        /// </summary>
        public MultiMediaArticleDto(string thumbMediaId, string title, string content)
        {
            ThumbMediaId = thumbMediaId;
            Title = title;
            Content = content;
        }

        public string ThumbMediaId { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Digest { get; set; }
        /// <summary>
        /// ShowCoverPic is false unless it is set.
        /// </summary>
        public bool ShowCoverPic { get; set; }
        public string Content { get; set; }
        public string ContentSourceUrl { get; set; }
    }
}
