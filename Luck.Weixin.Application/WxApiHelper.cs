/*
 * Builds request bodies for the card, member card and parameter QR code endpoints and posts them
 * through WxApi with the company's authorizer token, taken by company ID and, in a few calls, a
 * host port. Most methods return the ErrorMessage parsed from the answer and hand any payload back
 * through an out or ref argument. CreateCardCoupon assembles its JSON and then reuses
 * WxCreateMemCard, and UpdateCard reuses UpdateInfoByJson. Both QR code methods share QrCodeUrl,
 * which loads the company and overrides its AuthType before asking for a token.
 */
using System.Collections.Generic;
using System.Dynamic;
using Luck.Garvetra.Data.Enums.Server;
using Luck.Server.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 微信卡券、会员卡与带参数二维码接口，令牌取企业（公众号）的授权方令牌
    /// </summary>
    public static class WxApiHelper
    {
        #region 卡券
        /// <summary>
        /// 创建会员卡（card/create，json 为完整请求体）
        /// </summary>
        public static WxCardResultDto WxCreateMemCard(string json, int compId, out ErrorMessage errorMessage)
        {
            string answer = WxApi.Post("card/create", WxApi.TokenOf(compId), json);
            errorMessage = WxApi.Error(answer);
            // The DTO is built from the answer even when errorMessage reports a failure.
            return JsonConvert.DeserializeObject<WxCardResultDto>(answer);
        }

        /// <summary>
        /// 创建优惠券：代金券带起用金额与减免金额（分），折扣券带打折额度，兑换券带兑换内容，优惠券带优惠详情
        /// </summary>
        public static WxCardResultDto CreateCardCoupon(CardInfoJsonDto card, int compId, int discount, int leastCost, int reduceCost, string gift, string defaultDetail, out ErrorMessage errorMessage)
        {
            // A null advanced_info is written as a JSON null rather than left out.
            var content = new JObject { ["base_info"] = JObject.FromObject(card.base_info), ["advanced_info"] = card.advanced_info == null ? null : JObject.FromObject(card.advanced_info) };
            // Each type adds only its own fields: CASH adds the minimum spend and reduction in
            // fen, DISCOUNT adds the discount, and GIFT adds the gift text. Any other type falls
            // to default_detail, and the unused arguments are ignored.
            switch (card.CardType)
            {
                case CardType.CASH:
                    content["least_cost"] = leastCost;
                    content["reduce_cost"] = reduceCost;
                    break;
                case CardType.DISCOUNT:
                    content["discount"] = discount;
                    break;
                case CardType.GIFT:
                    content["gift"] = gift;
                    break;
                default:
                    content["default_detail"] = defaultDetail;
                    break;
            }
            string type = card.CardType.ToString();
            // The lowercase type name keys the content, so CASH gives
            // {"card":{"card_type":"CASH","cash":{...}}}.
            var body = new JObject { ["card"] = new JObject { ["card_type"] = type, [type.ToLower()] = content } };
            return WxCreateMemCard(body.ToString(), compId, out errorMessage);
        }

        /// <summary>
        /// 修改卡券（card/update，json 为完整请求体，含 card_id）
        /// </summary>
        public static ErrorMessage UpdateInfoByJson(int compId, string json)
        {
            return WxApi.Error(WxApi.Post("card/update", WxApi.TokenOf(compId), json));
        }

        /// <summary>
        /// 修改会员卡（card/update，json 中已带 card_id）
        /// </summary>
        public static ErrorMessage UpdateCard(int compId, string json, string cardId)
        {
            // cardId is not used; the card is identified only by the card_id inside json.
            return UpdateInfoByJson(compId, json);
        }

        public static ErrorMessage CardDelete(int compId, string cardId)
        {
            return WxApi.Error(WxApi.Post("card/delete", WxApi.TokenOf(compId), new { card_id = cardId }));
        }

        /// <summary>
        /// 核销卡券 code
        /// </summary>
        public static ErrorMessage CardConsume(int compId, string cardId, string code)
        {
            return WxApi.Error(WxApi.Post("card/code/consume", WxApi.TokenOf(compId), new { code, card_id = cardId }));
        }

        /// <summary>
        /// 解码卡券 code（card/code/decrypt）
        /// </summary>
        public static ErrorMessage CodeDecrypt(string encryptCode, int compId, ref string code)
        {
            string answer = WxApi.Post("card/code/decrypt", WxApi.TokenOf(compId), new { encrypt_code = encryptCode });
            ErrorMessage error = WxApi.Error(answer);
            if (error.IsSuccess)
            {
                // code keeps its incoming value unless the answer is a success.
                code = (string)JObject.Parse(answer)["code"];
            }
            return error;
        }

        /// <summary>
        /// 领取卡券的二维码（card/qrcode/create），返回应答：errcode、ticket、url、show_qrcode_url
        /// </summary>
        public static dynamic CreateQrCode(string cardId, string code, string openId, int compId)
        {
            var cardInfo = new JObject { ["card_id"] = cardId };
            // code and openid are added only when non-empty; empty ones are left out of the body
            // rather than sent as empty strings.
            if (!string.IsNullOrEmpty(code))
            {
                cardInfo["code"] = code;
            }
            if (!string.IsNullOrEmpty(openId))
            {
                cardInfo["openid"] = openId;
            }
            var body = new JObject { ["action_name"] = "QR_CARD", ["action_info"] = new JObject { ["card"] = cardInfo } };
            // The answer is read as an ExpandoObject, so every field it holds, such as ticket, url
            // and show_qrcode_url, is reachable on the dynamic result.
            dynamic answer = JsonConvert.DeserializeObject<ExpandoObject>(WxApi.Post("card/qrcode/create", WxApi.TokenOf(compId), body.ToString()));
            if (!((IDictionary<string, object>)answer).ContainsKey("errcode"))
            {
                // When the answer has no errcode, 0 is added as a long, so answer.errcode can
                // always be read and compared with 0.
                answer.errcode = 0L;
            }
            return answer;
        }

        /// <summary>
        /// 用户在卡包中的该卡 code（card/user/getcardlist 的第一张），无卡时为空
        /// </summary>
        public static string GetWeChatCode(int compId, string json, string hostPort)
        {
            // The token lookup uses hostPort. The answer is parsed without an error check, so an
            // error answer simply yields no card_list.
            var answer = JObject.Parse(WxApi.Post("card/user/getcardlist", WxApi.TokenOf(compId, hostPort), json));
            var cards = answer["card_list"] as JArray;
            // Only the first card's code is returned; a missing or empty card_list gives an empty
            // string.
            return cards != null && cards.Count > 0 ? (string)cards[0]["code"] : string.Empty;
        }
        #endregion

        #region 会员卡
        /// <summary>
        /// 设置会员卡开卡表单的必填与选填字段
        /// </summary>
        public static ErrorMessage Activateuserform(int compId, string cardId, string appId, ActivateuserformDto requiredForm, ActivateuserformDto optionalForm)
        {
            return WxApi.Error(WxApi.Post("card/membercard/activateuserform/set", WxApi.TokenOf(compId), new { card_id = cardId, required_form = requiredForm, optional_form = optionalForm }));
        }

        /// <summary>
        /// 激活会员卡，会员卡号为手机号（无手机号时为卡券 code）
        /// </summary>
        public static ErrorMessage WxActivateMemCard(int compId, string cardId, string code, string mobile, int initBonus, int initBalance)
        {
            // membership_number is the mobile when one is given and the card code otherwise; with
            // an empty mobile and code "123", membership_number is "123".
            var body = new { membership_number = string.IsNullOrEmpty(mobile) ? code : mobile, code, card_id = cardId, init_bonus = initBonus, init_balance = initBalance };
            return WxApi.Error(WxApi.Post("card/membercard/activate", WxApi.TokenOf(compId), body));
        }

        /// <summary>
        /// 一键开卡的链接（card/membercard/activate/geturl）
        /// </summary>
        public static ErrorMessage ActivateGetUrl(int compId, string cardId, string outerStr, out string url)
        {
            string answer = WxApi.Post("card/membercard/activate/geturl", WxApi.TokenOf(compId), new { card_id = cardId, outer_str = outerStr });
            // url is read before the error check, so it is empty whenever the answer has no url,
            // including error answers.
            url = (string)JObject.Parse(answer)["url"] ?? string.Empty;
            return WxApi.Error(answer);
        }

        /// <summary>
        /// 用户填写的开卡资料（card/membercard/activatetempinfo/get 的 info）
        /// </summary>
        public static ErrorMessage GetActivatetempinfo(int compId, string activateTicket, ref object info)
        {
            string answer = WxApi.Post("card/membercard/activatetempinfo/get", WxApi.TokenOf(compId), new { activate_ticket = activateTicket });
            // info is set from the answer whatever its errcode, so it is null when the answer has
            // no info.
            info = JObject.Parse(answer)["info"];
            return WxApi.Error(answer);
        }

        /// <summary>
        /// 拉取会员卡用户信息
        /// </summary>
        public static ErrorMessage GetUserinfo(int compId, string cardId, string code, ref WxCardUserInfoDto userinfo)
        {
            string answer = WxApi.Post("card/membercard/userinfo/get", WxApi.TokenOf(compId), new { card_id = cardId, code });
            // userinfo is filled from the answer even on error, before the ErrorMessage is
            // returned.
            userinfo = JsonConvert.DeserializeObject<WxCardUserInfoDto>(answer);
            return WxApi.Error(answer);
        }

        /// <summary>
        /// 更新会员积分、余额等（card/membercard/updateuser，json 为完整请求体）
        /// </summary>
        public static ErrorMessage WxUpdateUser(int compId, string json, string hostPort)
        {
            // hostPort is passed only to the token lookup.
            return WxApi.Error(WxApi.Post("card/membercard/updateuser", WxApi.TokenOf(compId, hostPort), json));
        }
        #endregion

        #region 带参数二维码
        /// <summary>
        /// 门店的关注二维码（永久），扫码事件带回企业与门店；返回二维码内容网址
        /// </summary>
        public static string CreateWxQrCode(int compId, string shopId, int authType)
        {
            // The scene string is itself JSON: compId 12 and shopId "3" give
            // {"WxCompID":"12","WxShopID":"3"}.
            string scene = JsonConvert.SerializeObject(new { WxCompID = compId.ToString(), WxShopID = shopId });
            return QrCodeUrl(compId, authType, new { action_name = "QR_LIMIT_STR_SCENE", action_info = new { scene = new { scene_str = scene } } });
        }

        /// <summary>
        /// 自助取餐单的二维码（30 天），扫码事件带回 chowline 与单号；返回二维码内容网址
        /// </summary>
        public static string CreateWxQrCodeOrder(int compId, string orderId, int authType)
        {
            // 2592000 seconds is 30 × 86400, that is 30 days; order "1001" gives the scene
            // "chowline1001".
            return QrCodeUrl(compId, authType, new { expire_seconds = 2592000, action_name = "QR_STR_SCENE", action_info = new { scene = new { scene_str = "chowline" + orderId } } });
        }

        /// <summary>
        /// authType 为 1 的企业用委托授权的公众号生成
        /// </summary>
        private static string QrCodeUrl(int compId, int authType, object body)
        {
            var compInfo = new CompService().GetCompInfoByID(compId);
            // The authType passed in overrides the stored value on the loaded company, so the
            // token lookup follows the caller's choice.
            compInfo.AuthType = authType;
            var answer = JObject.Parse(WxApi.Post("cgi-bin/qrcode/create", WxCommService.GetAuthorizerAccessToken(compInfo), body));
            // An answer without url, such as an error answer, gives an empty string.
            return (string)answer["url"] ?? string.Empty;
        }
        #endregion
    }
}
