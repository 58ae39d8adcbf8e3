using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 与员工管理相关的员工角色操作。
    /// </summary>
    public class MasterRole:GarvetraEntityBase
    {
        /// <summary>
        ///角色名称
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        ///PC权限ID
        /// </summary>
        public string PCPermissions { get; set; }

        /// <summary>
        ///客户端角色权限
        /// </summary>
        public string ClientPermissions { get; set; }

        /// <summary>
        ///App权限
        /// </summary>
        public string AppPermissions { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }
}
