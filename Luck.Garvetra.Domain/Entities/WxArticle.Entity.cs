namespace Luck.Garvetra.Domain.Entities
{
   /// <summary>
   /// Article for the WeChat account; CreateTime is a string here, unlike the long timestamps
   /// elsewhere.
   /// </summary>
   public class WxArticle:Luck.Common.Core.EntityBase<string>
    {  
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get; set; }
        /// <summary>
       /// 企业ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        ///  文章内容——新闻类型
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        ///  是否已读 0是 1否
        /// </summary>
        public int IsRead { get; set; }
        /// <summary>
        ///  文章类型 1 新闻 2 视频
        /// </summary>
        public int TypeId { get; set; }
        /// <summary>
        /// 文章链接(如果不是自定义图文) 
        /// </summary>
        public string UrlImage { get; set; }

        /// <summary>
        ///概述
        /// </summary>
        public string Synopsis { get; set; }

        /// <summary>
        /// 栏目ID
        /// </summary>
        public string ArticleCategoryId { get; set; }

        /// <summary>
        ///文章排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        ///  文章内容——微信专用
        /// </summary>
        public string WxContent { get; set; }
        /// <summary>
        ///文章图片——微信专用
        /// </summary>
        public string WxImage { get; set; }

    }
}
