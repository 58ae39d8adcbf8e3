/*
 * Flattens a two-level menu tree from menuService/modules into one list of ModuleModel, and
 * renders that list as INSERT statements for tbl_soft_menu_module. Each module is added, followed
 * straight after by its children. The children take the module's id as their parentid and derive
 * their permission codes from the module's. ToSql then writes one statement per entry in that
 * order.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 后台菜单模块配置文件
    /// </summary>
    public class MenuModuleConfig
    {
        public List<ModuleModel> modules { get; set; }

        public MenuModuleConfig(XmlDocument configXml)
        {
            XmlNodeList processNodes = configXml.SelectNodes("//menuService/modules/module");
            modules = new List<ModuleModel>();
            foreach (XmlNode processNode in processNodes) {
                ModuleModel model = new ModuleModel(processNode);
                modules.Add(model);
                // Children are read from the module's first child node, so that node must exist
                // and hold the menu entries. A module with no child nodes makes FirstChild null,
                // and this line throws.
                foreach (XmlNode childNode in processNode.FirstChild.ChildNodes) {
                    ModuleModel child = new ModuleModel(childNode);
                    child.parentid = model.id;
                    // Any menu or permissions attribute on the child is overwritten here. Example:
                    // a module with permissions "order" and a child with i18n "list" give the
                    // child menukey "order" and permissions "order.list".
                    child.menukey = model.permissions;
                    child.permissions = string.Format("{0}.{1}", model.permissions, child.i18n);
                    modules.Add(child);
                }
            }
        }

        /// <summary>
        /// 生成sql语句
        /// </summary>
        public string ToSql() {
            //`Id`名称 标题唯一编号(根据迁移路由统一生成、) 是否启用(1启用，0禁用)、
            //祖宗编码 权限编码(根据迁移路由统一生成) 父级ID (没有就为空) 是否模块(1是模块，0是菜单)、
            //Url地址 (前端需要)
            string sqlTemplate = "INSERT INTO [tbl_soft_menu_module] ([Id], [Title], [I18n], [Sort], [State], [MenuKey], [Permissions], [ParentId], [IsModule], [Url]) VALUES ({0}, '{1}', '{2}', {3}, {4}, '{5}', '{6}', {7}, {8}, '{9}');";
            StringBuilder sb = new StringBuilder();
            foreach (ModuleModel model in modules) {
                // Numbers are written unquoted. Top-level modules keep parentid 0, and a null
                // menukey or permissions prints as an empty string inside the quotes.
                sb.AppendFormat(sqlTemplate, model.id, model.title, model.i18n, model.sort, model.state, model.menukey, model.permissions,
                    model.parentid, model.ismodule, model.url);
            }
            return sb.ToString();
        }
    }

    public class ModuleModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 国际化编码
        /// </summary>
        public string i18n { get; set; }

        /// <summary>
        /// url
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 是否是模块
        /// </summary>
        public int ismodule { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int sort { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// parentid
        /// </summary>
        public int parentid { get; set; }

        /// <summary>
        /// menukey
        /// </summary>
        public string menukey { get; set; }

        /// <summary>
        /// permissions
        /// </summary>
        public string permissions { get; set; }

        public ModuleModel() : base() { }

        /// <summary>
        /// id, title, i18n, url, type, sort and state are required, and the numeric ones must parse
        /// as integers. The type attribute feeds ismodule. menu and permissions are optional and
        /// stay null when absent.
        /// </summary>
        public ModuleModel(XmlNode processNode)
            : this() {
            if (processNode != null) {
                id = int.Parse(processNode.Attributes["id"].Value);
                title = processNode.Attributes["title"].Value;
                i18n = processNode.Attributes["i18n"].Value;
                url = processNode.Attributes["url"].Value;
                ismodule = int.Parse(processNode.Attributes["type"].Value);
                sort = int.Parse(processNode.Attributes["sort"].Value);
                state = int.Parse(processNode.Attributes["state"].Value);
                if (processNode.Attributes["menu"] != null)
                    menukey = processNode.Attributes["menu"].Value;
                if (processNode.Attributes["permissions"] != null)
                    permissions = processNode.Attributes["permissions"].Value;
            }
        }
    }
}
