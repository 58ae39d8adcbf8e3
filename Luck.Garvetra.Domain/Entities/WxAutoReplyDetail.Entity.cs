namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// One reply item of an auto-reply rule; DetailType tells whether Content is text or an
    /// article.
    /// </summary>
    public class WxAutoReplyDetail
    {
        /// <summary>
        /// Primary key of the reply item.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 自动回复主表ID
        /// </summary>
        public string AutoReplyID { get; set; }

        /// <summary>
        /// 回复内容（文本or文章）
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 回复类型
        /// </summary>
        public int DetailType { get; set; }
        /// <summary>
        /// 企业ID
        /// </summary>
        public int CompID { get; set; }
       
    }
}
