/*
 * Turns a list of custom field definitions into layui form markup, one half-width form item per
 * field, with the input chosen by the field's numeric type. The result is a single HTML string
 * built in one pass. Field names and select options are HTML-encoded. A field whose type matches
 * no handled case still gets its label and an empty input block.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 扩展字段输出帮助类
    /// </summary>
    public class CustomFieldHtmlHelper
    {
        /// <summary>
        /// 生成自定义属性字段html
        /// </summary>
        /// <param name="fields"></param>
        /// <returns></returns>
        public static string BuildCustomFieldsHtml(List<CustomFieldsOutputDto> fields)
        {
            // Output starts empty, so an empty list yields an empty string.
            StringBuilder sb = new StringBuilder();
            if (fields.Count > 0)
            {
                foreach (var item in fields)
                {
                    sb.Append("<div class='layui-form-item layui-col-lg6 layui-col-md6 layui-col-sm12 layui-col-xs12'>");
                    sb.Append(" <label class='layui-form-label'>" + WebUtility.HtmlEncode(item.FieldName) + "：</label>");
                    sb.Append(" <div class='layui-input-block'>");
                    // FieldType is cast to the enum without a range check. A value other than
                    // Text, Number, Date or Select falls through the switch and leaves the input
                    // block empty.
                    CustomFieldTypeEnum type = (CustomFieldTypeEnum)item.FieldType;
                    // Shared id and name attributes: the id gets a Custom_ prefix while name is
                    // the bare Id, so Id 42 renders as id='Custom_42' name='42'. Each case appends
                    // its validation rule to this string.
                    string str = " id='Custom_" + item.Id + "' name='" + item.Id + "'  ";
                    switch (type)
                    {
                        case CustomFieldTypeEnum.Text:
                            // Any positive IsRequired counts as required, while zero or a negative
                            // value leaves the input without lay-verify. Text fields add the name
                            // rule alongside required.
                            if (item.IsRequired > 0)
                            {
                                str += " lay-verify='required|name' ";
                            }
                            // The data-field marker tells which kind of input this is, and the
                            // value starts empty.
                            sb.Append("<input class='layui-input wd80' type='text' " + str + " value=''  data-field ='field_text' />");
                            break;
                        case CustomFieldTypeEnum.Number:
                            if (item.IsRequired > 0)
                            {
                                str += " lay-verify='required' ";
                            }
                            sb.Append("<input class='layui-input wd80' type='text' " + str + " value='' data-field ='field_number' />");
                            break;
                        case CustomFieldTypeEnum.Date:
                            if (item.IsRequired > 0)
                            {
                                str += " lay-verify='required' ";
                            }
                            // Date inputs carry the field_data class, turn off browser
                            // autocomplete and have no value attribute.
                            sb.Append("<input class='layui-input wd80 field_data' type='text' " + str + " data-field ='field_data' autocomplete='off'/>");
                            break;
                        case CustomFieldTypeEnum.Select:
                            if (item.IsRequired > 0)
                            {
                                str += " lay-verify='required' ";
                            }
                            sb.Append(" <select  " + str + " data-field ='field_select' >");
                            // The first option has an empty value, so the browser submits an
                            // empty string for it.
                            sb.Append(" <option value=''>" + I18n.T("请选择") + "</option>");
                            // Options come from FieldValue as a pipe-separated list. For
                            // 'Red||Blue' the split gives Red, an empty piece that is skipped, and
                            // Blue, so two options are written.
                            if (!string.IsNullOrWhiteSpace(item.FieldValue))
                            {
                                foreach (string v in item.FieldValue.Split('|'))
                                {
                                    if (!string.IsNullOrEmpty(v))
                                    {
                                        // The same encoded text serves as both the submitted value
                                        // and the visible label.
                                        string encoded = WebUtility.HtmlEncode(v);
                                        sb.Append("<option  value='" + encoded + "' >" + encoded + "</option>");
                                    }
                                }
                            }
                            sb.Append(" </select>");
                            break;
                    }
                    // Closes the input block and the form item opened at the top of the loop,
                    // including for unmatched types.
                    sb.Append(" </div>");
                    sb.Append("</div>");
                }
            }
            return sb.ToString();
        }
        public static string BuildMemberSysFieldsHtml(List<CustomFieldsOutputDto> fields)
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }
        public static string BuildGoodsSysFieldsHtml(List<CustomFieldsOutputDto> fields)
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }
        public static string BuildGiftSysFieldsHtml(List<CustomFieldsOutputDto> fields)
        {
            StringBuilder sb = new StringBuilder();
            return sb.ToString();
        }
    }
}
