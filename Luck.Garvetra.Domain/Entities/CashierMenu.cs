using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 收银端菜单表
    /// </summary>	
    public class CashierMenu : EntityBase<long>
    {
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string MenuName { get; set; }
        /// <summary>
        /// 默认图标
        /// </summary>
        public string DefaultIcon { get; set; }
        /// <summary>
        /// 选中图标
        /// </summary>
        public string LightIcon { get; set; }
        /// <summary>
        /// 权限编码|多个使用","分割
        /// </summary>
        public string Permissions { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int MenuSort { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 是否启用|0|否|1是
        /// </summary>
        public int IsEnable { get; set; }
        /// <summary>
        /// 菜单的页面地址
        /// </summary>
        public string ActionUrl { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public CashierMenu()
        {
        }
        #endregion
    }
}
