/*
 * Reads the account's template list and sends template messages, both through WxApi with the token
 * found from the original ID. Send assembles the data object field by field before posting.
 */
using System;
using System.Drawing;
using System.Linq;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 公众号模板消息：已添加的模板列表与发送
    /// </summary>
    public static class TemplateMessageService
    {
        public static TemplateList GetTemplateList(string originalAppID, out ErrorMessage errorMessage)
        {
            string answer = WxApi.Get("cgi-bin/template/get_all_private_template", WxApi.TokenOf(originalAppID));
            errorMessage = WxApi.Error(answer);
            return JsonConvert.DeserializeObject<TemplateList>(answer);
        }

        /// <summary>
        /// 发送模板消息，data 的每一项为（字段名，值，颜色）；返回 msgid，失败时为 0
        /// </summary>
        public static long Send(string originalAppID, string openId, string templateId, string url, Color topColor, Tuple<string, string, Color>[] data, ref ErrorMessage errorMessage)
        {
            var fields = new JObject();
            foreach (var item in data)
            {
                // Rebuilding the color from its ARGB value makes ColorTranslator.ToHtml give a
                // #RRGGBB string instead of a known color name such as Red. A repeated field name
                // overwrites the earlier entry.
                fields[item.Item1] = new JObject { ["value"] = item.Item2, ["color"] = ColorTranslator.ToHtml(Color.FromArgb(item.Item3.ToArgb())) };
            }
            var body = new JObject { ["touser"] = openId, ["template_id"] = templateId, ["url"] = url, ["topcolor"] = ColorTranslator.ToHtml(Color.FromArgb(topColor.ToArgb())), ["data"] = fields };
            string answer = WxApi.Post("cgi-bin/message/template/send", WxApi.TokenOf(originalAppID), body.ToString());
            errorMessage = WxApi.Error(answer);
            // 0 covers both an error answer and a success answer without msgid.
            return errorMessage.IsSuccess ? (long?)JObject.Parse(answer)["msgid"] ?? 0 : 0;
        }
    }
}
