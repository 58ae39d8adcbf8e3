using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 打卡场所客户-
    /// </summary>	
    public class SigninPlaceMember : EntityBase<string>
    {
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopID { get; set; }
    }
}
