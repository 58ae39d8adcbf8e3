using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信推送自定义模版
    /// </summary>
    public class WxPushMsgTemplate : EntityBase<string>
    {
        /// <summary>
        /// 微信给模版的ID
        /// </summary>
        public string TempId { get; set; }
        /// <summary>
        /// 模版父类Key
        /// </summary>
        public string TempKey { get; set; }
        /// <summary>
        /// TempCode and TempName are stored next to the platform-given TempId, so all three should
        /// change together.
        /// </summary>
        public string TempCode { get; set; }
        /// <summary>
        /// TempName is display text.
        /// </summary>
        public string TempName { get; set; }
        /// <summary>
        /// 回复的消息实体
        /// </summary>
        public string ReplyMsg { get; set; }
        /// <summary>
        /// 所属行业
        /// </summary>
        public string Industry { get; set; }
        /// <summary>
        /// 顶部颜色
        /// </summary>
        public string HeadColor { get; set; }
        /// <summary>
        /// 文本颜色
        /// </summary>
        public string TextColor { get; set; }
        /// <summary>
        /// 是否开始 1启用  2 关闭
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 对应的公众号Token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// CompID scopes the template to one account.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Descript { get; set; }

    }
}
