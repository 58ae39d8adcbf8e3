namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 代理商套餐模块权限设置
    /// </summary>
    public class AgentModel
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 地区名称
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// Controller名称
        /// </summary>
        public string ConName { get; set; }

        /// <summary>
        /// Action名称
        /// </summary>
        public string Action { get; set; }


        /// <summary>
        /// I18n
        /// </summary>
        public string I18n { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 图标样式
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// 模式权限(数值分别为 1:系统功能控制;2:业务控制;3:系统功能和业务控制)
        /// </summary>
        public int Auth { get; set; }

        /// <summary>
        /// 是否是叶子节点
        /// </summary>
        public int IsLeaf { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }
    }

}
