/*
 * Builds menu button DTOs for an official account and posts or deletes the whole menu through
 * WxApi. The caller assembles buttons from CreateItem, CreateItemByMiniprogramProgram and
 * CreateContainer into the list that Create sends. Every button's type name comes from WxType.
 * Create finds the token by original ID, and Delete finds it by company ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Data.Enums;
using Luck.Weixin.DTO;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 公众号自定义菜单：按钮的构造、发布与删除
    /// </summary>
    public static class MenuHelper
    {
        /// <summary>
        /// 一个按钮；跳转网页（view）的 value 为网址，其余类型的 value 为事件 key
        /// </summary>
        public static BaseMenuDto CreateItem(MenuTypeEnum type, string name, string value)
        {
            var button = new BaseMenuDto { type = WxType(type), name = name };
            // Only one of url and key is set, and the type decides which.
            if (type == MenuTypeEnum.view)
            {
                button.url = value;
            }
            else
            {
                button.key = value;
            }
            return button;
        }

        /// <summary>
        /// 打开小程序的按钮；url 为不支持小程序的客户端打开的网页
        /// </summary>
        public static BaseMenuDto CreateItemByMiniprogramProgram(MenuTypeEnum type, string name, string url, string appid, string pagepath)
        {
            return new BaseMenuDto { type = WxType(type), name = name, url = url, appid = appid, pagepath = pagepath };
        }

        /// <summary>
        /// 微信的按钮类型名：枚举中与之同名的小写成员名（如 click、view、scancode_push）
        /// </summary>
        private static string WxType(MenuTypeEnum type)
        {
            // Among the enum names that share the value, only an all-lowercase one is accepted; if
            // the value has none, First throws InvalidOperationException.
            return Enum.GetNames(typeof(MenuTypeEnum)).First(n => n == n.ToLower() && (MenuTypeEnum)Enum.Parse(typeof(MenuTypeEnum), n) == type);
        }

        /// <summary>
        /// 含二级菜单的一级菜单
        /// </summary>
        public static SubMenuDto CreateContainer(string name)
        {
            return new SubMenuDto { name = name };
        }

        /// <summary>
        /// 发布整套菜单，替换公众号当前的菜单
        /// </summary>
        public static ErrorMessage Create(string originalAppID, List<BaseMenuDto> buttons)
        {
            // The list is serialized wrapped as {"button":[...]}.
            return WxApi.Error(WxApi.Post("cgi-bin/menu/create", WxApi.TokenOf(originalAppID), new { button = buttons }));
        }

        /// <summary>
        /// 删除企业公众号的全部自定义菜单
        /// </summary>
        public static ErrorMessage Delete(int compId)
        {
            return WxApi.Error(WxApi.Get("cgi-bin/menu/delete", WxApi.TokenOf(compId)));
        }
    }
}
