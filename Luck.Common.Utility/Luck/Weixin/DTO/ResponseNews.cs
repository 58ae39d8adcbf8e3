namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 图文消息中的一篇图文
    /// </summary>
    public class ResponseNews
    {
        /// <summary>
        /// All four fields are plain strings; none is required here.
        /// </summary>
        public string Title { get; set; }
        public string Description { get; set; }
        public string PicUrl { get; set; }
        public string Url { get; set; }
    }
}
