using Luck.Common.Core;
using SqlSugar;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信回复消息
    /// </summary>
    public class WxReplyMsg : EntityBase<string>
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string keywords { get; set; }
        /// <summary>
        /// 关注消息类型    1 文本  2 图片  3 图文
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 匹配类型   1:精准 2:模糊
        /// </summary>
        public int matchModel { get; set; }
        /// <summary>
        /// 回复的消息内容
        /// </summary>
        public string replyMsg { get; set; }
        /// <summary>
        /// SId is a string reference with no meaning stated in this class.
        /// </summary>
        public string SId { get; set; }

        /// <summary>
        /// 是否显示封面图片
        /// </summary>
        public int ShowCoverPic { get; set; }

        /// <summary>
        /// 跳转地址
        /// </summary>
        public string JumpAddress { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public string longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public string latitude { get; set; }
        /// <summary>
        /// 查看次数
        /// </summary>
        public int ViewNumber { get; set; }
        /// <summary>
        /// CreateTime is a long timestamp. ViewTime below is a string instead, so the two cannot be
        /// compared directly.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// NewId is a string reference, stored as given.
        /// </summary>
        public string NewId { get; set; }
        /// <summary>
        /// 公众号绑定表
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 是否关注回复  0否 1是
        /// </summary>
        public int IsAttention { get; set; }
        /// <summary>
        /// 最近查看时间
        /// </summary>
        public string ViewTime { get; set; }

    }
}
