using Luck.Server.DTO;
using Luck.Server.Filter;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Tree node with lower-case names, matching the field names the tree widget reads.
    /// </summary>
    public class ZtreeBaseModel
    {
        /// <summary>
        /// 自己
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 父级
        /// </summary>
        public string parentId { get; set; }

        /// <summary>
        /// 子级.0是子节点.1是父节点
        /// </summary>
        public byte isNode { get; set; }
    }
}
