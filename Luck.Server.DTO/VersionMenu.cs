namespace Luck.Server.DTO
{
    /// <summary>
    /// 软件菜单设置
    /// </summary>
    public class VersionMenu
    {
        //菜单名称
        public string MenuName { get; set; }
        //默认图标
        public string DefaultIcon { get; set; }
        //选中时的图标（如果表中为null则从ak47上查询添加）
        public string LightIcon { get; set; }
        //菜单权限标记
        public string Permissions { get; set; }
        //跳转链接（链接有固定格式：协议+域名+？+参数，其中参数包含固定sign、timestamp两参数[当然也可仅仅定义一参数]）
        public string ActionUrl { get; set; }
    }
}
