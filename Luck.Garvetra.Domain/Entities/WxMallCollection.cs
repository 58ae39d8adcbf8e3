/*
 * Links a member ID to a goods ID under a CompID; duplicate pairs aren't blocked here.
 */
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城收藏信息表
    /// </summary>
    public class WxMallCollection : EntityBase<string>
    {
        public string MemID { get; set; }
        public string GoodsID { get; set; }
        public int CompID { get; set; }
    }
}
