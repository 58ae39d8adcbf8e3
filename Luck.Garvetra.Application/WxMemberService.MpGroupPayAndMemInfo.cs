/*
 * Handles mini-program group-buy payments and member self-service for a WeChat member service
 * partial class. The two group-pay methods run the same checks in order: WeChat pay is enabled,
 * the shop has a merchant code, the member is found, and the group-buy setting and group state
 * allow the purchase. They then send a LuckJsPay request through LuckPayUtility.MiniPay. On return
 * code "01" they store a PrePaymentLog keyed by a new bill code that also appears in the notify
 * URL, and the Temp variant also saves an OrderTemp before paying and updates it afterwards. The
 * member methods page point logs, edit one profile field, replace the avatar and read the editable
 * profile. Each update deep-copies the card first so CreateLog can record the before and after
 * values.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Omu.ValueInjecter;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Extensions;


namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {

        /// <summary>
        /// Returns status 1 and code "000000" with the pay response as data when the pay request is
        /// accepted. Each check failure returns status 0 with a code and makes no payment call.
        /// Only calls that reach MiniPay record a merchant-code shunt result: true on acceptance,
        /// false otherwise.
        /// </summary>
        public ToResultJson MpGroupPayByPublic(string money, string openId, string appid,string payDetail)
        {
            ToResultJson resultJson = new ToResultJson(0, "");
            // The 32-hex-digit bill code, without hyphens, is sent as attach and terminal_trace,
            // put in the notify URL and stored as the PrePaymentLog BillCode, so the payment
            // callback can be matched back to this request.
            string memBillCode = Guid.NewGuid().ToString("N");
            // Company payment settings are loaded first, then their merchant, terminal, key and
            // channel fields are overwritten with the shop's merchant code below, so the pay
            // request uses the shop-level values.
            Luck.Server.DTO.CompPaymentDto compPaymentDto = new Server.Application.CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            // The company's enabled pay-method list must contain code "010", the same value later
            // sent as pay_type; otherwise 300011 is returned before any merchant lookup.
            if (!new SysArgumentService(_WorkContext).PayOnList().Any(p => p.code == "010"))
            {
                resultJson.code = "300011";
                resultJson.msg = "企业未启用微信支付功能";
                return resultJson;
            }

            var shopMerchantCodeDto = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 17, false);
            // Any status other than 1 stops here and passes the merchant service's own message
            // back under code 009901.
            if (shopMerchantCodeDto.status != 1)
            {
                return new ToResultJson(0, "009901", shopMerchantCodeDto.msg);
            }
            compPaymentDto.MerchantCode = shopMerchantCodeDto.PayMerchantCode;
            compPaymentDto.TerminalID = shopMerchantCodeDto.PayTerminalID;
            compPaymentDto.SignKey = shopMerchantCodeDto.PaySignKey;
            compPaymentDto.PayChannelType = shopMerchantCodeDto.PayChannelType;
            compPaymentDto.MerchantManageID = shopMerchantCodeDto.ShopMerchantCodeID;
            string memId = string.Empty;
            string cardid = string.Empty;


            WeChatMemCardDto currwechatmem = GetPersonalInfo(openId, appid);
            if (currwechatmem == null)
            {
                //如果是找不到微信会员卡号对应的会员信息，则直接赋值0000编码的会员1
                var defCrad = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
                memId = defCrad.Id;
                cardid = defCrad.CardID;
            }
            else
            {
                // A PassDate of 0 means the card never expires and skips the check. Otherwise a
                // date earlier than today's short date value is rejected with 300137, while a date
                // equal to today still passes.
                if (currwechatmem.PassDate != 0)
                {
                    if (currwechatmem.PassDate < DateTime.Now.ToShortValue())
                    {
                        resultJson.code = "300137";
                        resultJson.msg = "会员已过期";
                        return resultJson;
                    }
                }
                memId = currwechatmem.Id;
                cardid = currwechatmem.CardID;
            }

            // payDetail is the JSON group bill. It is kept as is for PrePaymentLog.Detail, and its
            // GroupBuyingLog supplies the setting id and the optional group id checked below.
            MpGroupConsumeBillDto groupDto = Newtonsoft.Json.JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(payDetail);
            // The setting must belong to the current company and not be deleted. State 0 and State
            // 2 are rejected with separate codes; any other state continues.
            MpGroupBuyingSetting groupBuyingSetting = _MpGroupBuyingSettingRepository.Single(p => p.Id == groupDto.GroupBuyingLog.GroupSettingID && p.CompID == _WorkContext.CompID && p.IsDelete == 0, false);
            if (groupBuyingSetting == null)
            {
                return new ToResultJson(0, "990055");
            }
            if (groupBuyingSetting.State == 0)
            {
                return new ToResultJson(0, "990056");
            }
            if (groupBuyingSetting.State == 2)
            {
                return new ToResultJson(0, "990057");
            }
            // The window check is inclusive: a current time equal to GroupStartTime or
            // GroupEndTime passes, and only a time before the start or after the end returns
            // 990058.
            if (groupBuyingSetting.GroupStartTime > DateTime.Now.ToLongValue() || groupBuyingSetting.GroupEndTime < DateTime.Now.ToLongValue())
            {
                return new ToResultJson(0, "990058");
            }
            // An empty GroupID skips the group check. With an id, a found log in GroupState 1 or 2
            // is rejected, while a missing log or any other state lets payment go on.
            if (!String.IsNullOrEmpty(groupDto.GroupBuyingLog.GroupID))
            {
                MpGroupBuyingGroupLog groupBuyingGroupLog = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == groupDto.GroupBuyingLog.GroupID, false);
                if (groupBuyingGroupLog != null && !string.IsNullOrWhiteSpace(groupBuyingGroupLog.Id))
                {
                    if (groupBuyingGroupLog.GroupState == 1)
                    {
                        return new ToResultJson(0, "990064");
                    }
                    else if (groupBuyingGroupLog.GroupState == 2)
                    {
                        return new ToResultJson(0, "990065");
                    }
                }
            }
            // total_fee is the amount in minor units: money "12.34" becomes 1234.00, formats to
            // "1234" and is sent as "1234". A money string that is not a number makes
            // decimal.Parse throw before anything is sent.
            var paymodel = new LuckJsPay
            {
                app_id = appid,
                open_id = openId,
                total_fee = (long.Parse(((decimal.Parse(money)) * 100).ToString("F0"))).ToString(),
                order_body = "会员拼团消费支付，会员卡号：" + cardid,
                attach = memBillCode,
                pay_type = "010",
                channel_type = compPaymentDto.PayChannelType,
                merchant_no = compPaymentDto.MerchantCode,
                terminal_id = compPaymentDto.TerminalID,
                terminal_trace = memBillCode,
                terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                key = compPaymentDto.SignKey,
                notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + memBillCode,//特殊类型，需要支付系统回调前面这个地址url
                ShopID = _WorkContext.ShopID,
                ShopName = _WorkContext.ShopName,
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode
            };
            paymodel.orgNo = String.Empty;
            // An org number for this channel type is looked up only when the context has an agent
            // account. Otherwise, or when the lookup returns nothing, orgNo stays empty.
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoInfo = new Server.Application.CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, paymodel.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    paymodel.orgNo = orgNoInfo.OrgNo;
                }
            }
            bool isRecordPayIn = true;
            var resultjs = LuckPayUtility.MiniPay(paymodel);
            // Only return code "01" counts as accepted. Any other code gives status 0, code 999999
            // and the gateway's return_msg.
            if (resultjs.return_code == "01")
            {
                isRecordPayIn = true;
                resultJson.status = 1;
                resultJson.code = "000000";
                resultJson.data = resultjs;
                // The pre-payment record links the gateway's out_trade_no with the local bill
                // code, member, open id, amount and raw detail.
                var chargeTemp = new Server.Domain.Entities.PrePaymentLog();
                chargeTemp.CompID = _WorkContext.CompID;
                chargeTemp.OutTradeNo = resultjs.out_trade_no;
                chargeTemp.BillCode = memBillCode;
                chargeTemp.MemID = memId;
                chargeTemp.OpenID = openId;
                chargeTemp.PayMoney = money;
                chargeTemp.Detail = payDetail;
                chargeTemp.BillType = 7;
                new Server.Application.CompService().SetPrePaymentLog(chargeTemp);
            }
            else
            {
                isRecordPayIn = false;
                resultJson.status = 0;
                resultJson.code = "999999";
                resultJson.msg = resultjs.return_msg;
            }

            // Runs after both outcomes of MiniPay, so acceptance and failure are both counted
            // against the merchant code used.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchantCodeDto, 17, isRecordPayIn);

            return resultJson;
        }

        /// <summary>
        /// Uses the same checks and pay request as MpGroupPayByPublic, with three differences.
        /// Member expiry is not checked. An OrderTemp under the caller's OrderBillCode must be
        /// saved before the pay call. An accepted payment is compared with the quick-pay log amount
        /// before it is recorded.
        /// </summary>
        public ToResultJson MpGroupPayByPublicTemp(string money, string openId, string appid, string payDetail, string OrderBillCode)
        {
            ToResultJson resultJson = new ToResultJson(0, "");
            string memBillCode = Guid.NewGuid().ToString("N");
            Luck.Server.DTO.CompPaymentDto compPaymentDto = new Server.Application.CompService().GetCompPaymentInfo(_WorkContext.CompCode);
            if (!new SysArgumentService(_WorkContext).PayOnList().Any(p => p.code == "010"))
            {
                resultJson.code = "300011";
                resultJson.msg = "企业未启用微信支付功能";
                return resultJson;
            }

            var shopMerchantCodeDto = new ShopMerchantCodeService(_WorkContext).FindShopPayMerchantCodeInfo(_WorkContext.ShopID, 17, false);
            if (shopMerchantCodeDto.status != 1)
            {
                return new ToResultJson(0, "009901", shopMerchantCodeDto.msg);
            }
            compPaymentDto.MerchantCode = shopMerchantCodeDto.PayMerchantCode;
            compPaymentDto.TerminalID = shopMerchantCodeDto.PayTerminalID;
            compPaymentDto.SignKey = shopMerchantCodeDto.PaySignKey;
            compPaymentDto.PayChannelType = shopMerchantCodeDto.PayChannelType;
            compPaymentDto.MerchantManageID = shopMerchantCodeDto.ShopMerchantCodeID;
            string memId = string.Empty;
            string cardid = string.Empty;


            WeChatMemCardDto currwechatmem = GetPersonalInfo(openId, appid);
            if (currwechatmem == null)
            {
                //如果是找不到微信会员卡号对应的会员信息，则直接赋值0000编码的会员1
                var defCrad = _MemCardRepository.Single(p => p.CardID == "0000" && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
                memId = defCrad.Id;
                cardid = defCrad.CardID;
            }
            else
            {
                memId = currwechatmem.Id;
                cardid = currwechatmem.CardID;
            }

            MpGroupConsumeBillDto groupDto = Newtonsoft.Json.JsonConvert.DeserializeObject<MpGroupConsumeBillDto>(payDetail);
            MpGroupBuyingSetting groupBuyingSetting = _MpGroupBuyingSettingRepository.Single(p => p.Id == groupDto.GroupBuyingLog.GroupSettingID && p.CompID == _WorkContext.CompID && p.IsDelete == 0, false);
            if (groupBuyingSetting == null)
            {
                return new ToResultJson(0, "990055");
            }
            if (groupBuyingSetting.State == 0)
            {
                return new ToResultJson(0, "990056");
            }
            if (groupBuyingSetting.State == 2)
            {
                return new ToResultJson(0, "990057");
            }
            if (groupBuyingSetting.GroupStartTime > DateTime.Now.ToLongValue() || groupBuyingSetting.GroupEndTime < DateTime.Now.ToLongValue())
            {
                return new ToResultJson(0, "990058");
            }
            if (!String.IsNullOrEmpty(groupDto.GroupBuyingLog.GroupID))
            {
                MpGroupBuyingGroupLog groupBuyingGroupLog = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == groupDto.GroupBuyingLog.GroupID, false);
                if(groupBuyingGroupLog != null && !string.IsNullOrWhiteSpace(groupBuyingGroupLog.Id))
                {
                    if(groupBuyingGroupLog.GroupState == 1)
                    {
                        return new ToResultJson(0, "990064");
                    }
                    else if(groupBuyingGroupLog.GroupState == 2)
                    {
                        return new ToResultJson(0, "990065");
                    }
                }
            }
            var paymodel = new LuckJsPay
            {
                app_id = appid,
                open_id = openId,
                total_fee = (long.Parse(((decimal.Parse(money)) * 100).ToString("F0"))).ToString(),
                order_body = "会员拼团消费支付，会员卡号：" + cardid,
                attach = memBillCode,
                pay_type = "010",
                channel_type = compPaymentDto.PayChannelType,
                merchant_no = compPaymentDto.MerchantCode,
                terminal_id = compPaymentDto.TerminalID,
                terminal_trace = memBillCode,
                terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                key = compPaymentDto.SignKey,
                notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + memBillCode,//特殊类型，需要支付系统回调前面这个地址url
                ShopID = _WorkContext.ShopID,
                ShopName = _WorkContext.ShopName,
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode
            };
            // The order temp keeps the signing key, terminal, merchant and channel actually used,
            // and terminal_trace links it to this payment's bill code. BillCode is the caller's
            // OrderBillCode, and ShopID comes from MShopID rather than ShopID.
            var ordertemp = new OrderTemp()
            {
                Key = paymodel.key,
                Terminalid = paymodel.terminal_id,
                MerchantNo = paymodel.merchant_no,
                ChannelType = paymodel.channel_type,
                TerminalTrace = paymodel.terminal_trace,
                BillCode = OrderBillCode,
                ShopID = _WorkContext.MShopID,
                MasterID = _WorkContext.UID,
                ShopMerchantCodeID = compPaymentDto.MerchantManageID
            };
            // A save result with a status other than 1 is returned unchanged, so MiniPay is not
            // called and no shunt count is recorded.
            var ret = SaveOrderTemp(ordertemp, 17, payDetail, 2, true, 0);
            if (ret.status != 1)
            {
                return ret;
            }
            paymodel.orgNo = String.Empty;
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                var orgNoInfo = new Server.Application.CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, paymodel.channel_type);
                if (orgNoInfo != null && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    paymodel.orgNo = orgNoInfo.OrgNo;
                }
            }
            bool isRecordPayIn = true;
            var resultjs = LuckPayUtility.MiniPay(paymodel);
            if (resultjs.return_code == "01")
            {
                //检测实际支付金额与在线支付金额是否一致
                var jhonline = new Luck.Common.Core.MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>(
                    "select * from tbl_quickpaylog where FlowNo=@FlowNo", new { FlowNo = resultjs.out_trade_no });
                if (jhonline != null)
                {
                    // The log amount is in minor units: Ammount "1234" divides to 12.34 and must
                    // equal ordertemp.Money exactly. A mismatch logs the trade number and returns
                    // 300916, which also skips the pre-payment log, the order temp update and the
                    // shunt count.
                    if (decimal.Parse(jhonline.Ammount) / 100 != ordertemp.Money)
                    {
                        LoggerHelper.Error(string.Format("实际支付金额与在线支付金额不一致:out_trade_no-{0};", resultjs.out_trade_no));
                        return new ToResultJson(0, "300916");
                    }
                }
                isRecordPayIn = true;
                resultJson.status = 1;
                resultJson.code = "000000";
                resultJson.data = resultjs;
                var chargeTemp = new Server.Domain.Entities.PrePaymentLog();
                chargeTemp.CompID = _WorkContext.CompID;
                chargeTemp.OutTradeNo = resultjs.out_trade_no;
                chargeTemp.BillCode = memBillCode;
                chargeTemp.MemID = memId;
                chargeTemp.OpenID = openId;
                chargeTemp.PayMoney = money;
                chargeTemp.Detail = payDetail;
                chargeTemp.BillType = 7;
                new Server.Application.CompService().SetPrePaymentLog(chargeTemp);

                // Copies the gateway trade number and its reported pay type into the saved order
                // temp.
                ordertemp.OutTradeNo = chargeTemp.OutTradeNo;
                ordertemp.PayType = resultjs.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(ordertemp);
            }
            else
            {
                isRecordPayIn = false;
                resultJson.status = 0;
                resultJson.code = "999999";
                resultJson.msg = resultjs.return_msg;
            }

            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(shopMerchantCodeDto, 17, isRecordPayIn);

            return resultJson;
        }

        /// <summary>
        /// 获取会员积分日志信息
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public List<MpMemPointLogDto> GetMpMemPointlogs(int page, int rows, out int total, string memId)
        {
            // Pages a member's point changes newest first and fills total with the count of all
            // matching rows. Page is 1-based: page 3 with 20 rows gives " LIMIT 40, 20", and page
            // 0 is treated like page 1. The appended FOUND_ROWS query works with
            // SQL_CALC_FOUND_ROWS to return the row count ignoring LIMIT.
            string takePaging = string.Format(" LIMIT {0}, {1}  ;" + " SELECT FOUND_ROWS() as total;", page == 0 ? 0 : (page - 1) * rows, rows);

            // The LEFT JOIN keeps log rows that have no matching card, with CardName null. The
            // member id is passed as a parameter, while the company id is formatted in from the
            // work context.
            string readSql = $"SELECT SQL_CALC_FOUND_ROWS p.BillCode,p.ChangePoint,p.ChangeInfo,p.CreateTime,m.CardName from tbl_member_point_log p "
                             + $"LEFT JOIN tbl_member_card m ON p.MemID=m.Id and p.CompID=m.CompID where p.MemID=@MemID and p.CompID={_WorkContext.CompID} ORDER BY p.CreateTime DESC {takePaging}";

            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MpMemPointLogDto>(readSql, out total, new { MemID = memId });
        }


        /// <summary>
        /// 更新会员信息(私域会员)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateMpMemInfo(UpdateMemInfoDto dto)
        {
            // Changes exactly one profile field, chosen by ChangeType: 1 is the name, 2 the sex, 3
            // the mobile and 4 the birthday. The company's member config must exist first, and its
            // IsVerifyMobileForRegister flag decides whether a new mobile must pass IsMobile.
            var memberConfig = _SysMemberConfigRepository.Single(p => p.CompID == _WorkContext.CompID, true);
            if (memberConfig == null)
            {
                return new ToResultJson(0, "151808");
            }

            var memCard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.MemId && p.IsDelete == 0, true);
            if (memCard == null)
            {
                return new ToResultJson(0, "151804");
            }
            // The deep copy is taken before the switch changes the card, so CreateLog gets the
            // values as they were.
            var old = memCard.DeepCopyByReflect();
            var memProName = "";

            switch (dto.ChangeType)
            {
                case 1:
                    if (string.IsNullOrEmpty(dto.ChangeValue))
                    {
                        return new ToResultJson(0, "151806");
                    }
                    memCard.CardName = dto.ChangeValue;
                    memProName = "会员姓名";
                    break;
                case 2:
                    if (string.IsNullOrEmpty(dto.ChangeValue))
                    {
                        return new ToResultJson(0, "151807");
                    }
                    // Sex must be numeric text such as "1"; a non-numeric value makes
                    // Convert.ToInt32 throw.
                    memCard.Sex = Convert.ToInt32(dto.ChangeValue);
                    memProName = "会员性别";
                    break;
                case 3:
                    if (memberConfig.IsVerifyMobileForRegister == 1 && !dto.ChangeValue.IsMobile())
                    {
                        return new ToResultJson(0, "151809");
                    }
                    memCard.Mobile = dto.ChangeValue;
                    // The duplicate check uses the cached system argument flag. When the flag is
                    // 1, the new mobile is checked against other members; otherwise a fixed text
                    // is passed in its place. The card's own id is passed as well.
                    var mobile = new SysArgumentService(_WorkContext).GetCacheByCompID(false).IsVerifyMobileForRegister == 1 ? memCard.Mobile : "/****/";
                    var isExist = new MemCardService(_WorkContext).MemberInfoIsExist(memCard.CardID, mobile, memCard.PlateNumber, memCard.IdentityCode, memCard.OutCardID, memCard.Id, true);
                    if (isExist.status != (int)DataStatus.Success)
                    {
                        return isExist;
                    }
                    memProName = "手机号";
                    break;
                case 4:
                    if (string.IsNullOrEmpty(dto.ChangeValue))
                    {
                        return new ToResultJson(0, "151810");
                    }
                    // Birthday text is split on '-': "1990-05-17" sets year 1990, month 5 and day
                    // 17. Fewer than three parts returns 151811, parts after the third are
                    // ignored, and a non-numeric part makes int.Parse throw.
                    var birthday = dto.ChangeValue.Split(new char[] { '-' });
                    if (birthday.Length < 3)
                    {
                        return new ToResultJson(0, "151811");
                    }
                    memCard.BirthdayYear = int.Parse(birthday[0]);
                    memCard.BirthdayMonth = int.Parse(birthday[1]);
                    memCard.BirthdayDay = int.Parse(birthday[2]);
                    memProName = "会员生日";
                    break;
                // Any other ChangeType returns 151805 before anything is saved or logged.
                default:
                    return new ToResultJson(0, "151805");
            }
            _MemCardRepository.Update(memCard);

            // ret is 1 when the commit succeeds and 0 otherwise. It is logged as a byte and
            // compared with DataStatus.Success to choose the response.
            int ret = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(old, memCard, ActionsType.Modify, I18n.T("修改会员个人资料"), "修改会员个人资料-" + memProName, (byte)ret);
            if (ret == (int)DataStatus.Success)
            {
                return new ToResultJson((int)DataStatus.Success, "000000");
            }
            else
            {
                return new ToResultJson((int)DataStatus.Error, "009902");
            }
        }

        /// <summary>
        /// 更新会员信息(私域会员头像)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateMpMemInfoByAvatar(UpdateMemInfoByAvatarDto dto)
        {
            // Replaces the avatar with an image fetched from WeChat by the media ServerId. It uses
            // the account configuration that matches the current request's host and port, and a
            // missing or deleted card returns 151812.
            var memCard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == dto.MemID, true);
            if (memCard == null)
            {
                return new ToResultJson(0, "151812");
            }
            var old = memCard.DeepCopyByReflect();
            //获取微信配置信息
            var appConfig = Luck.Weixin.Application.WxCommService.GetWxOpenConfigByUrl(WebHelper.GetHostPort());//根据门店配置的公众号信息接收推送信息
            var openimgurl = Luck.Weixin.Application.WxCommService.GetImageUrlByWeChat(dto.ServerId, appConfig.AppID, appConfig.AppSecret, _WorkContext.CompID);//获取下载返回的图片地址
            // An empty image URL leaves the card untouched, with no commit and no log, and returns
            // 151813.
            if (!string.IsNullOrEmpty(openimgurl))
            {
                memCard.Avatar = openimgurl;
                _MemCardRepository.Update(memCard);

                int ret = _UnitOfWork.Commit() ? 1 : 0;

                CreateLog(old, memCard, ActionsType.Modify, I18n.T("更新会员头像"), "更新会员头像", (byte)ret);
                if (ret == (int)DataStatus.Success)
                {
                    return new ToResultJson((int)DataStatus.Success, "000000");
                }
                else
                {
                    return new ToResultJson((int)DataStatus.Error, "009902");
                }
            }
            return new ToResultJson(0, "151813");
        }

        /// <summary>
        /// 获取私域会员信息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        public MemCardEditDto GetMpUpdateMemInfo(string openId, string appId)
        {
            // Reads the profile fields and account balance of the member bound to this open id
            // under this app id. The INNER JOIN on wx_member with AppType 1 means an unbound or
            // deleted card returns no row. The LEFT JOIN with IFNULL gives Money 0 when the member
            // has no account row.
            var readsql = string.Format("select mc.Id,mc.CardID, mc.Mobile, mc.CardName,mc.Avatar,mc.Sex,mc.BirthdayYear,mc.BirthdayMonth,mc.BirthdayDay, IFNULL(ma.Money,0)Money,mc.PassWord from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID INNER JOIN wx_member m ON mc.Id=m.MemID and mc.CompID=m.CompID  where m.OpenID=@OpenID" + "\r\n" +
                "and m.CompID={0} and m.AppType=1 and m.AppID=@AppID AND mc.IsDelete=0", _WorkContext.CompID);

            return _GarvetraDapperHelper.Instance.Single<MemCardEditDto>(readsql, new { OpenID = openId, AppID = appId });
        }



        /// <summary>
        /// 更新会员信息(微信授权头像)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateMpMemAvatar(UpdateMemInfoByAvatarDto dto)
        {
            // The card must be undeleted and belong to the current company, or 151812 is returned
            // before any download.
            var memCard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == dto.MemID, true);
            if (memCard == null)
            {
                return new ToResultJson(0, "151812");
            }
            var old = memCard.DeepCopyByReflect();

            // Here ServerId holds an image URL, not a media id. An empty value returns 151813
            // without saving.
            if (!string.IsNullOrEmpty(dto.ServerId)) //授权微信头像
            {
                if (!string.IsNullOrEmpty(dto.ServerId))
                {
                    Uri avatarUri;
                    // The URL must be absolute, use http or https, and name a host where each
                    // resolved address passes IsPublicAvatarHost. Otherwise 151813 is returned
                    // before any request is made.
                    if (!Uri.TryCreate(dto.ServerId, UriKind.Absolute, out avatarUri)
                        || (avatarUri.Scheme != Uri.UriSchemeHttp && avatarUri.Scheme != Uri.UriSchemeHttps)
                        || !IsPublicAvatarHost(avatarUri.DnsSafeHost))
                    {
                        return new ToResultJson(0, "151813");
                    }
                    var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(avatarUri);
                    request.Method = "GET";
                    // With redirects off, the response comes only from the host that was resolved
                    // and checked; a redirect response is not followed.
                    request.AllowAutoRedirect = false;
                    using (System.Net.WebResponse response = request.GetResponse())
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        // The body must decode as an image, or Image.FromStream throws and nothing
                        // is saved. The image is re-encoded to bytes, sent as Base64 to object
                        // storage under the name "temp.png", and the returned URL becomes the
                        // avatar.
                        var img = System.Drawing.Image.FromStream(stream);
                        memCard.Avatar = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl((int)attachFileType.upload,
                                            _WorkContext.CompID, "temp.png", Convert.ToBase64String(CommonUtil.ImageToBytes(img)));
                    }
                }

                _MemCardRepository.Update(memCard);

                int ret = _UnitOfWork.Commit() ? 1 : 0;

                CreateLog(old, memCard, ActionsType.Modify, I18n.T("更新会员头像"), "更新会员头像", (byte)ret);
                if (ret == (int)DataStatus.Success)
                {
                    return new ToResultJson((int)DataStatus.Success, "000000");
                }
                else
                {
                    return new ToResultJson((int)DataStatus.Error, "009902");
                }

            }
            return new ToResultJson(0, "151813");
        }



        /// <summary>
        /// Returns true only if the host resolves to at least one address and none of them is
        /// loopback, private, link-local, shared, multicast, unspecified or unique-local. A DNS
        /// failure or an empty result returns false, and one rejected address fails the whole host.
        /// </summary>
        private static bool IsPublicAvatarHost(string host)
        {
            System.Net.IPAddress[] addresses;
            try
            {
                addresses = System.Net.Dns.GetHostAddresses(host);
            }
            catch (Exception)
            {
                return false;
            }
            if (addresses.Length == 0)
            {
                return false;
            }
            foreach (var address in addresses)
            {
                var ip = address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
                if (System.Net.IPAddress.IsLoopback(ip) || ip.IsIPv6LinkLocal || ip.IsIPv6SiteLocal || ip.IsIPv6Multicast)
                {
                    return false;
                }
                var b = ip.GetAddressBytes();
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    if (b[0] == 0 || b[0] == 10 || b[0] == 127 || b[0] >= 224
                        || (b[0] == 100 && b[1] >= 64 && b[1] <= 127)
                        || (b[0] == 169 && b[1] == 254)
                        || (b[0] == 172 && b[1] >= 16 && b[1] <= 31)
                        || (b[0] == 192 && b[1] == 168))
                    {
                        return false;
                    }
                }
                else if ((b[0] & 0xFE) == 0xFC || ip.Equals(System.Net.IPAddress.IPv6Any))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取微信会员卡code
        /// </summary>
        /// <param name="CompID"></param>
        /// <param name="openid"></param>
        /// <param name="cardpackageid"></param>
        /// <returns></returns>
        public string GetWeChatCode(int CompID, string openid, string cardpackageid)
        {

            // Builds a JSON body from the open id and card id and passes it, with the company id
            // and the current host and port, to WxApiHelper.GetWeChatCode, returning its result.
            StringBuilder strdata = new StringBuilder();
            strdata.Append("{");
            strdata.AppendFormat("\"openid\": \"{0}\",", openid);
            strdata.AppendFormat("\"card_id\": \"{0}\",", cardpackageid);

            // Drops the trailing comma left after the last field and closes the object: openid
            // "o1" and card "c1" give {"openid": "o1","card_id": "c1"}.
            string nstrdata = strdata.ToString().Substring(0, strdata.ToString().Length - 1) + "}";


            string host_port = WebHelper.GetHostPort();

            return WxApiHelper.GetWeChatCode(CompID, nstrdata, host_port);


        }


    }
}
