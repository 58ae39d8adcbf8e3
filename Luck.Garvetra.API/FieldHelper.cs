/*
 * Builds the HTML for a layui form from a list of custom-field definitions, with one form item per
 * field. Each field's numeric FieldType is cast to CustomFieldTypeEnum and picks the control: a
 * text input, a number input, a read-only date input or a select whose options come from the
 * field's FieldValue. Required fields get a "required" verifier and a red asterisk after the
 * control. The result is one concatenated string.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Luck.Garvetra.API
{
    /// <summary>
    /// 订单自定义字段相关构造方法
    /// </summary>
    public class FieldHelper
    {
        /// <summary>
        /// 构建自定义字段
        /// </summary>
        /// <param name="fieldItems"></param>
        /// <returns></returns>
        public static string BuildCustomFields(List<CustomFieldsOutputDto>  fieldItems)
        {
            // The list must not be null, since Count is read directly. An empty list returns an
            // empty string.
            StringBuilder sb = new StringBuilder();

            if (fieldItems.Count>0)
            {
                foreach (var f in fieldItems)
                {
                    sb.Append("<div class='layui-form-item layui-col-lg6 layui-col-md6 layui-col-sm12 layui-col-xs12'>");
                    // Field names are HTML-encoded before they go into the label.
                    sb.Append(" <label class='layui-form-label'>"+WebUtility.HtmlEncode(f.FieldName)+"：</label>");
                    sb.Append(" <div class='layui-input-block'>");

                    // A FieldType outside the four handled cases matches no branch, so that item
                    // gets its label and optional asterisk but no input control.
                    CustomFieldTypeEnum fieldType = (CustomFieldTypeEnum)f.FieldType;
                    // Each control carries id "Custom_{Id}" and name "{Id}", so Id 12 gives
                    // id='Custom_12' name='12'. The lay-verify attribute is appended per type
                    // below.
                    string attr = " id='Custom_"+f.Id+"' name='"+f.Id+"'  ";//输入框标签属性

                    switch (fieldType)
                    {
                        //文本
                        case CustomFieldTypeEnum.text:
                            if (f.IsRequired > 0)
                            {
                                // layui verifiers are pipe-separated, so this combines the
                                // 'required' and 'text' rules on one input.
                                attr += " lay-verify='required|text' ";
                            }
                            else
                            {
                                attr += " lay-verify='text' ";
                            }
                            sb.Append("<input class='layui-input wd80' type='text' "+ attr + " value=''  data-field ='field_text' maxlength='500'/>");
                            break;

                        //数字
                        case CustomFieldTypeEnum.number:                            
                            if (f.IsRequired > 0)
                            {
                                attr += " lay-verify='required|number' ";
                            }
                            else
                            {
                                attr += " lay-verify='number' ";
                            }
                            // The number input is type='text' and preset to 0, and numeric
                            // checking is left to the 'number' verifier.
                            sb.Append("<input class='layui-input wd80' type='text' "+ attr + " value='0' data-field ='field_number' />");
                            break;

                        //日期
                        case CustomFieldTypeEnum.date:
                            if (f.IsRequired > 0)
                            {
                                attr += " lay-verify='required' ";
                            }                            
                            // The date input is read-only with autocomplete off and carries the
                            // field_data class. An optional date gets no lay-verify attribute at
                            // all.
                            sb.Append("<input class='layui-input wd80 field_data' type='text' "+ attr + " data-field ='field_data' autocomplete='off' readonly/>");
                            break;

                        //下拉
                        case CustomFieldTypeEnum.select:
                            if (f.IsRequired > 0)
                            {
                                attr += " lay-verify='required' ";
                            }
                            sb.Append(" <select  "+ attr +" data-field ='field_select' >");
                            // The placeholder option has an empty value and comes before any
                            // option taken from FieldValue.
                            sb.Append(" <option value=''>" + I18n.T("请选择", "zh_CN") + "</option>");
                            if (!string.IsNullOrWhiteSpace(f.FieldValue))
                            {
                                // Options come from FieldValue split on '|', skipping empty
                                // pieces, so "A||B" gives options A and B after the placeholder.
                                // Each piece is HTML-encoded for both its value and its text.
                                foreach (string n in f.FieldValue.Split('|'))
                                {
                                    if (!string.IsNullOrEmpty(n))
                                    {
                                        string encoded = WebUtility.HtmlEncode(n);
                                        sb.Append("<option  value='" + encoded + "' >" + encoded + "</option>");
                                    }                                    
                                }
                            }
                           
                            sb.Append(" </select>");
                            break;                      
                    }
                    // IsRequired above zero means required, here and in every case above.
                    if (f.IsRequired > 0)
                    {
                        sb.Append("<span class='col_red MustCode'>*</span>");
                    }
                    sb.Append(" </div>");
                    sb.Append("</div>");
                }                
            }

            return sb.ToString();
        }

        /// <summary>
        /// 输入数据规则
        /// </summary>
        /// <returns></returns>
        public static string CustomFieldVerify()
        {
            return null;
        }
    }
}
