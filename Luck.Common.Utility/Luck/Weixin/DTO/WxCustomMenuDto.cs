/*
 * One custom menu item of the official account, kept flat: its name, its kinds (MenuType and
 * Type), its key or URL, MenuSoft, its parent's id, and the app ID and page path of a mini
 * program.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 公众号自定义菜单项
    /// </summary>
    public class WxCustomMenuDto
    {
        public string Id { get; set; }
        public string MenuName { get; set; }
        public string MenuType { get; set; }
        public string Type { get; set; }
        public string MenuKey { get; set; }
        public string MenuUrl { get; set; }
        public int MenuSoft { get; set; }
        public string MenuParentId { get; set; }
        public string MiniprogramAppID { get; set; }
        public string MiniprogramPagepath { get; set; }
    }
}
