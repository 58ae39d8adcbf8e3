namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 权限模块
    /// </summary>
    public class Model : EntityBase
    {
        /// <summary>
        /// Route prefix; with ConName and Action it identifies the page a permission guards.
        /// </summary>
        public string RouteName { get; set; }

        /// <summary>
        /// Controller名称
        /// </summary>
        public string ConName { get; set; }

        /// <summary>
        /// I18n
        /// </summary>
        public string I18n { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Action名称
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// 操作的表名
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 深度码 如 000100(根据该码划分层级深度 和查出子栏目)
        /// </summary>
        public string DepthCode { get; set; }

        /// <summary>
        /// 图标样式
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 是否是叶子节点
        /// </summary>
        public byte IsLeaf { get; set; }

        /// <summary>
        /// 排序 (同级别模块排序 数值大的排在前面)
        /// </summary>
        public int OrderIndex { get; set; }

        /// <summary>
        /// 状态(0:正常 1:禁用)
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        /// 功能方法名 如:add edit del 
        /// </summary>
        public long Methods { get; set; }

        /// <summary>
        /// 用哪个Action的方法列表
        /// </summary>
        public long RowMethods { get; set; }

        /// <summary>
        /// 软件版本类型 0 管理端 1 收银端
        /// </summary>
        public int VersionType { get; set; }

        /// <summary>
        /// 新版图标
        /// </summary>
        public string Icon_new { get; set; }

        /// <summary>
        /// 是否快捷菜单
        /// </summary>
        public byte IsQuick { get; set; }
    }
}
