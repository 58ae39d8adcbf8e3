/*
 * Builds JSON for the official account's mass-message endpoints and posts it through WxApi with
 * the authorizer token found from the original ID. Send and Preview share Content for the per-type
 * payload and MsgId for reading the result, so both report failure as -1 with the details in
 * errorMessage. Delete and GetStatus post only the message ID.
 */
using System.Collections.Generic;
using Luck.Garvetra.Data.Enums.Server;
using Luck.Weixin.DTO;
using Newtonsoft.Json.Linq;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 公众号群发接口（按 OpenID 列表群发、预览、删除、查询状态）
    /// </summary>
    public static class MassMessage
    {
        /// <summary>
        /// Card messages carry card_id; every other type carries media_id.
        /// </summary>
        private static object Content(MassMessageTypeEnum type, string id)
        {
            return type == MassMessageTypeEnum.wxcard ? (object)new { card_id = id } : new { media_id = id };
        }

        /// <summary>
        /// 按 OpenID 列表群发图文或卡券，返回群发的 msg_id，失败时为 -1
        /// </summary>
        public static long Send(string originalAppID, IEnumerable<string> openIds, MassMessageTypeEnum type, string mediaId, ref ErrorMessage errorMessage)
        {
            // The type's lowercase name serves as both msgtype and the key of its payload, so
            // wxcard gives "msgtype":"wxcard","wxcard":{"card_id":...}. The whole OpenID list
            // becomes the touser array.
            var body = new JObject { ["touser"] = JArray.FromObject(openIds), ["msgtype"] = type.ToString().ToLower(), [type.ToString().ToLower()] = JObject.FromObject(Content(type, mediaId)), ["send_ignore_reprint"] = 0 };
            return MsgId(WxApi.Post("cgi-bin/message/mass/send", WxApi.TokenOf(originalAppID), body.ToString()), ref errorMessage);
        }

        /// <summary>
        /// 发给一个 OpenID 预览，返回 msg_id，失败时为 -1
        /// </summary>
        public static long Preview(string originalAppID, string openId, MassMessageTypeEnum type, string mediaId, ref ErrorMessage errorMessage)
        {
            var body = new JObject { ["touser"] = openId, ["msgtype"] = type.ToString().ToLower(), [type.ToString().ToLower()] = JObject.FromObject(Content(type, mediaId)) };
            return MsgId(WxApi.Post("cgi-bin/message/mass/preview", WxApi.TokenOf(originalAppID), body.ToString()), ref errorMessage);
        }

        /// <summary>
        /// 删除已群发的消息
        /// </summary>
        public static ErrorMessage Delete(string originalAppID, long msgId)
        {
            return WxApi.Error(WxApi.Post("cgi-bin/message/mass/delete", WxApi.TokenOf(originalAppID), new { msg_id = msgId }));
        }

        /// <summary>
        /// 查询群发状态，返回 msg_status（如 SEND_SUCCESS）
        /// </summary>
        public static string GetStatus(string originalAppID, long msgId, ref ErrorMessage errorMessage)
        {
            string answer = WxApi.Post("cgi-bin/message/mass/get", WxApi.TokenOf(originalAppID), new { msg_id = msgId });
            errorMessage = WxApi.Error(answer);
            // The answer is parsed whatever errorMessage says, so the result is null when
            // msg_status is absent.
            return (string)JObject.Parse(answer)["msg_status"];
        }

        private static long MsgId(string answer, ref ErrorMessage errorMessage)
        {
            errorMessage = WxApi.Error(answer);
            // -1 covers both an error answer and a success answer that has no msg_id.
            return errorMessage.IsSuccess ? (long?)JObject.Parse(answer)["msg_id"] ?? -1 : -1;
        }
    }
}
