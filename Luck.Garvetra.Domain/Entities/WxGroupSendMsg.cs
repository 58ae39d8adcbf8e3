using Luck.Common.Core;
using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信群发记录表
    /// </summary>
    public class WxGroupSendMsg : EntityBase<string>
    {
        /// <summary>
        /// OpenId is a single string, so one row refers to at most one OpenId.
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// ReplymsgId refers to a reply message by its string Id.
        /// </summary>
        public string ReplymsgId { get; set; }
        /// <summary>
        /// 消息类型 1:文本消息  2:视频消息  
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// MassTitle is display text only.
        /// </summary>
        public string MassTitle { get; set; }
        /// <summary>
        /// 成功消息数量
        /// </summary>
        public int SuccessNumber { get; set; }
        /// <summary>
        /// 失败消息数量
        /// </summary>
        public int LoseNumber { get; set; }
        /// <summary>
        /// CreateTime records when the row was made, while ReleaseTime records when it was
        /// published, so the two can differ.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 发布时间
        /// </summary>
        public long ReleaseTime { get; set; }
        /// <summary>
        /// 发布状态 1:待发布   2 已发布
        /// </summary>
        public int Publication { get; set; }

        /// <summary>
        /// State is a separate field from Publication and has no values listed here.
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// CompID scopes the send record to one account.
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// MsgID, Media_id and Draft_Mediaid are strings returned by the platform and are stored as
        /// given.
        /// </summary>
        public string MsgID { get; set; }

        public string Media_id { get; set; }
        /// <summary>
        /// OriginalAppID is the account app id, stored next to CompID.
        /// </summary>
        public string OriginalAppID { get; set; }
        public string Draft_Mediaid { get; set; }
    }
}
