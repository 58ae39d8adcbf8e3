using System.Collections.Generic;

namespace Luck.Server.DTO
{
    /// <summary>
    /// 软件菜单
    /// </summary>
    public class SoftMenuDto
    {
        /// <summary>
        /// 自动编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 路由路径
        /// </summary>
        public string RouteUrl { get; set; }
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string MenuName { get; set; }
        /// <summary>
        /// 多语言
        /// </summary>
        public string I18n { get; set; }
        /// <summary>
        /// 上级菜单
        /// </summary>
        public int ParentId { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        public string Permissions { get; set; }
        /// <summary>
        /// 类别
        /// 0:一级目录
        /// 1二级菜单
        /// 2按钮
        /// </summary>
        public int Category { get; set; }
        /// <summary>
        /// 是否为页面
        /// </summary>
        public int IsPage { get; set; }
        /// <summary>
        /// Category 0 and 1 are menu levels and 2 is a button. children stays null unless filled,
        /// and ParentId links a row to its parent when the tree is built.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// 子菜单列表
        /// </summary>
        public List<SoftMenuDto> children { get; set; }
    }
}
