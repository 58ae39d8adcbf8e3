namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信图文消息表
    /// </summary>
    public class WxReplyMaterial
    {
        /// <summary>
        /// This class has no base type, so Id and the audit fields are declared here directly.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Title and Author are plain strings with no limits set here.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Author may be empty, since nothing here requires a value.
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// 封面图
        /// </summary>
        public string CoverImage { get; set; }
        /// <summary>
        /// 是否显示封面
        /// </summary>
        public int IsShowCover { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Synopsis { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// ArticleType is an int with no values listed here.
        /// </summary>
        public int ArticleType { get; set; }
        /// <summary>
        /// 跳转外链
        /// </summary>
        public string JumpAddress { get; set; }

        /// <summary>
        /// 跳转文章名字
        /// </summary>
        public string JumpAddressName { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// WxContent and WxImage are kept beside Content and CoverImage, so the two sets must be
        /// updated together.
        /// </summary>
        public string WxContent { get; set; }
        /// <summary>
        /// WxImage is stored as given.
        /// </summary>
        public string WxImage { get; set; }


        /// <summary>
        /// 公众号
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 创建时间	
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public long ModifyTime { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUid { get; set; }
    }
}
