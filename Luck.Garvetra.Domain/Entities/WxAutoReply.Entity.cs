namespace Luck.Garvetra.Domain.Entities
{
   /// <summary>
   /// Keyword auto-reply rule; its reply contents are rows in WxAutoReplyDetail linked by
   /// AutoReplyID.
   /// </summary>
   public class WxAutoReply
    {
        /// <summary>
        /// Primary key; no EntityBase parent.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 关键词
        /// </summary>
        public string KeyWords { get; set; }
        /// <summary>
        /// 匹配模式 
        /// </summary>
        public int MatchModel { get; set; }
        /// <summary>
        ///回复类型
        /// </summary>
        public int ReplyType { get; set; }
        /// <summary>
        ///是否关注 1是 2否
        /// </summary>
        public int IsAttention { get; set; }
        /// <summary>
        /// 企业ID
        /// </summary>
        public int CompID { get; set; }
        
        /// <summary>
        /// Create and modify audit fields; ModifyTime is a non-null long, so it reads 0 before any
        /// edit.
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
        /// Staff ID of the last editor.
        /// </summary>
        public string ModifyUid { get; set; }
    }
}
