/*
 * Models one custom field read from an XML node, with one property per attribute.
 * CustomFieldsConfig builds one of these per field element, and its ToSql writes every property
 * except sort into the insert.
 */
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class SystemField
    {
        /// <summary>
        /// 排序顺序 用于二级列表排序
        /// </summary>
        public int sort { get; set; }

        /// <summary>
        /// 字段类型 (1员工管理-档案管理-自定义员工信息项、2顾客管理，3楼台管理、4账号管理)
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 字段名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 英文编码 用于多点不同步 保证对应性
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 是否自定义（0不是，1自定义）
        /// </summary>
        public int custom { get; set; }

        /// <summary>
        /// 默认是否必填（0否，1是）
        /// </summary>
        public int required { get; set; }

        /// <summary>
        /// 默认是否启用（0禁用，1启用）
        /// </summary>
        public int used { get; set; }

        /// <summary>
        /// 客户端是否能改动必填项（0不能，1能）
        /// </summary>
        public int canrequired { get; set; }

        /// <summary>
        /// 客户端是否能改动启用项（0不能，1能）
        /// </summary>
        public int canused { get; set; }


        /// <summary>
        /// Leaves every number 0 and both strings null, which is also the result of passing a null
        /// node to the other constructor.
        /// </summary>
        public SystemField() : base() { }

        /// <summary>
        /// All nine attributes are required when a node is given. Every one except name and code
        /// must parse as an integer, or int.Parse throws. The 0/1 flags are stored as read, so a
        /// value such as 2 is accepted without a check.
        /// </summary>
        public SystemField(XmlNode processNode)
            : this() {
            if (processNode != null) {
                sort = int.Parse(processNode.Attributes["sort"].Value);
                type = int.Parse(processNode.Attributes["type"].Value);
                name = processNode.Attributes["name"].Value;
                code = processNode.Attributes["code"].Value;
                custom = int.Parse(processNode.Attributes["custom"].Value);
                required = int.Parse(processNode.Attributes["required"].Value);
                used = int.Parse(processNode.Attributes["used"].Value);
                canrequired = int.Parse(processNode.Attributes["canrequired"].Value);
                canused = int.Parse(processNode.Attributes["canused"].Value);
            }
        }
    }

}
