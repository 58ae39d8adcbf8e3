/*
 * Same shape as WeChatAuthorize, but AddTime is a long and there is no separate ID.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class WxAuthorize : EntityBase
    {
        public string AuthorizeInfo { get; set; }
        public string InfoType { get; set; }
        public string ExpirexIn { get; set; }
        public long AddTime { get; set; }
        public int CompID { get; set; }
    }
}
