/*
 * Loads every field element under fieldService/fields into a list of SystemField models in
 * document order. ToSql then turns that list into a script of INSERT statements for
 * tbl_custom_fields, one statement per field, appended back to back.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 后台自定义字段的配置文件
    /// </summary>
    public class CustomFieldsConfig
    {
        /// <summary>
        /// Filled only by the constructor. ToSql reads it in list order, so the order of the
        /// statements follows the XML.
        /// </summary>
        public List<SystemField> modules { get; set; }

        public CustomFieldsConfig(XmlDocument configXml)
        {
            XmlNodeList processNodes = configXml.SelectNodes("//fieldService/fields/field");
            modules = new List<SystemField>();
            foreach (XmlNode processNode in processNodes) {
                SystemField model = new SystemField(processNode);
                modules.Add(model);
            }
        }

        /// <summary>
        /// 生成sql语句
        /// </summary>
        public string ToSql() {
            //`Id` 字段类型 是否必填(0必填，1非必填) 是否启用(1启用，0禁用) 是否是自增字段、
            //字段类型(0文本框，1下拉框，2日期选择框) 自定义名称规则(有下拉框数据管理的是:第一张表:可选，其他文本框则不填)、
            //是否删除(0正常；1删除) 创建用户 创建时间 定义名称规则(有下拉框数据管理的是:第二张表:不可选) 字段名 可否设为必填项(0不能，1能)、
            //可否设为启用项(0不能，1能)
            string sqlTemplate = "INSERT INTO `tbl_custom_fields` (`Id`, `Type`, `FieldName`, `FieldType`, `FieldValue`, `IsRequired`, `IsUsed`, `IsCustom`, `IsDelete`, `CreateUid`, `CreateTime`,`CompID`, `CanSetRequired`, `CanSetUsed`) VALUES ('{0}', '{1}', '{2}', '0', '{8}', '{3}', '{4}', '{5}', '0', '14272953155336192', '20190619112341',  '198', '{6}', '{7}');";
            StringBuilder sb = new StringBuilder();
            foreach (SystemField model in modules) {
                // Placeholder mapping: {5} custom goes to IsCustom and {8} code goes to
                // FieldValue, while FieldType and IsDelete are written as '0'. A null string
                // property formats as an empty value between the quotes.
                sb.AppendFormat(sqlTemplate, IdWorkerUU.Current.nextId(), model.type, model.name, model.required, model.used, model.custom,
                    model.canrequired, model.canused, model.code);
            }
            return sb.ToString();
        }
    }
}
