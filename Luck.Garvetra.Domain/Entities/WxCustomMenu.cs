using Luck.Common.Core;
using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信自定义菜单
    /// </summary>
    public class WxCustomMenu : EntityBase<string>
    {
        /// <summary>
        /// 菜单名称   
        /// </summary>
        public string MenuName { get; set; }
        /// <summary>
        /// 菜单类型（ now：获取当前菜单  defined：获取默认菜单）
        /// </summary>
        public string MenuType { get; set; }
        /// <summary>
        /// 菜单类型   view：链接地址  miniprogram ：小程序
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// MenuKey is a string with no format enforced in this class.
        /// </summary>
        public string MenuKey { get; set; }
        /// <summary>
        /// 菜单链接地址
        /// </summary>
        public string MenuUrl { get; set; }
        /// <summary>
        /// 0默认  1 自定义
        /// </summary>
        public int MenuSoft { get; set; }
        /// <summary>
        /// MenuParentId links a child menu to its parent row by Id; a null or empty value
        /// presumably marks a top-level entry.
        /// </summary>
        public string MenuParentId { get; set; }
        /// <summary>
        /// CompID scopes each menu row to one account, so menus should be read per CompID.
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 小程序的appid（仅认证公众号可配置）
        /// </summary>
        public string MiniprogramAppID { get; set; }


        
        /// <summary>
        /// 小程序的首页（仅认证公众号可配置）
        /// </summary>
        public string MiniprogramPagepath { get; set; }
    }
}
