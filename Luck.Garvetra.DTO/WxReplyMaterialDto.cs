/*
 * Reply material models. The info row holds one article with cover, synopsis, content, jump target
 * and the Wx-prefixed content and image, plus a list of child rows that repeat those article
 * fields and point back through ParentID. The list row keeps only id, title, author, article type
 * and creation time.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 徽信素材表 输出dto
    /// </summary>
    public class WxReplyMaterialInfoDto
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string CoverImage { get; set; }

        /// <summary>
        /// Int flag for showing the cover, the same type as on the child rows.
        /// </summary>
        public int IsShowCover { get; set; }

        public string Synopsis { get; set; }

        public string Content { get; set; }

        public int ArticleType { get; set; }

        public string JumpAddress { get; set; }

        public string JumpAddressName { get; set; }

        public string ParentID { get; set; }

        /// <summary>
        /// Long value, the same type as the list row's CreateTime.
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// Only the info row carries CompID; child rows and list rows have none.
        /// </summary>
        public int CompID { get; set; }

        public string WxContent { get; set; }

        public string WxImage { get; set; }

        /// <summary>
        /// 子集
        /// </summary>
        public List<WxReplyMaterialSonInfoDto> ReplyMaterialSonList { get; set; }

    }


    /// <summary>
    /// 徽信素材表-子集-输出dto
    /// </summary>
    public class WxReplyMaterialSonInfoDto
    {
        /// <summary>
        /// Same article fields as the parent row minus CreateTime, CompID and the child list, so
        /// children cannot nest further.
        /// </summary>
        public string Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string CoverImage { get; set; }

        public int IsShowCover { get; set; }

        public string Synopsis { get; set; }

        public string Content { get; set; }

        public string JumpAddress { get; set; }

        public string JumpAddressName { get; set; }

        public string ParentID { get; set; }

        public int ArticleType { get; set; }

        public string WxContent { get; set; }

        public string WxImage { get; set; }
    }

    /// <summary>
    /// 图文素材列表行
    /// </summary>
    public class WxReplyMaterialDto
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        /// <summary>
        /// 素材类型(0.单图文素材、1.多图文素材)
        /// </summary>
        public int ArticleType { get; set; }

        public long CreateTime { get; set; }
    }
}
