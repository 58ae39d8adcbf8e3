/*
 * A product version record with name and state, a soft-delete flag, and creator, modifier and
 * deleter ids with long times. It also holds lifetime and annual prices, a test flag, an agent
 * tag, a logo and a preview image.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SoftVersion : EntityBase
    {
        public string VersionName { get; set; }
        public int State { get; set; }
        public int IsDelete { get; set; }
        /// <summary>
        /// User ids here are ints, while SoftValueAdded keeps them as strings.
        /// </summary>
        public int CreateUid { get; set; }
        public long CreateTime { get; set; }
        public long ModifyTime { get; set; }
        public int ModifyUid { get; set; }
        public long DeleteTime { get; set; }
        public int  DeleteUid { get; set; }
        public decimal LifetimePrice { get; set; }
        public decimal  AnnualPrice { get; set; }
        public int IsTest { get; set; }
        public string  AgentTag  { get; set; }
        /// <summary>
        /// 版本LOGO
        /// </summary>
        public string VersionLogo { get; set; }

        /// <summary>
        /// 首页预览图
        /// </summary>
        public string ImageUrl { get; set; }

    }
}
