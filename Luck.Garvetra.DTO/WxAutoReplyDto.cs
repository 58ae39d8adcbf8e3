/*
 * Defines the public-account auto-reply shapes: a list row, a full record with its detail entries,
 * a single detail, and a keyword filter. WxAutoReplyInfoDto carries DetailList where the list row
 * has IsAttention and CreateTime.
 */
using Luck.Server.DTO;

using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 公众号自动回复输出对像
    /// </summary>
    public class WxAutoReplyDto 
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string KeyWords { get; set; }
        public int MatchModel { get; set; }
        public int ReplyType { get; set; }
        public int IsAttention { get; set; }
        public long CreateTime { get; set; }
    }

    /// <summary>
    /// 公众号自动回复信息输出对像
    /// </summary>
    public class WxAutoReplyInfoDto 
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string KeyWords { get; set; }
        public int MatchModel { get; set; }
        public int ReplyType { get; set; }
        /// <summary>
        /// Holds WxAutoReplyDetailDto entries; it stays null unless it is set.
        /// </summary>
        public List<WxAutoReplyDetailDto> DetailList { get; set; }
    }

    /// <summary>
    /// 公众号自动回复详细输出对像
    /// </summary>
    public class WxAutoReplyDetailDto 
    {
        public string Id { get; set; }
        public string AutoReplyID { get; set; }
        public string Content { get; set; }
        public int DetailType { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// 公众号自动回复过滤对像
    /// </summary>
    public class WxAutoReplyKeyWordsDto 
    {
        /// <summary>
        /// Spelled in lower case, unlike KeyWords in the other shapes, so name-based mapping treats
        /// the two as different names.
        /// </summary>
        public string keywords { get; set; }
    }
}
