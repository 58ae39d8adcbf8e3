/*
 * Exposes HTTP POST actions for coupons, SMS templates and sending, reservation settings and gift
 * card sections. Each action reads a ChainWorkContext from Request.Properties["ApiWorkContext"]
 * into the shared _WorkContext field and gives up with a failure result if that is null. It then
 * deserializes the JSON string in Request.Properties["ApiActionParameters"] into a dictionary or a
 * DTO, validates it, and hands it to a service built with the same context. No action reads
 * param_style, so both properties must be filled in before an action runs. Results are
 * ToResultJson objects: 0 plus a code on failure, 1 with "000000" on success.
 */
using log4net;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region 优惠券

        /// <summary>
        /// 保存优惠券
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveConponData([FromBody] string param_style)
        {
            // The context is cast from the request property bag, not built here. A key that is
            // missing makes the indexer throw before the null check runs, and this line sits
            // outside the try block below.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // Deserialization happens inside the try, so malformed JSON becomes a failure
                // result carrying the exception message from the catch at the end of the method
                // instead of an unhandled error.
                ConponInputDto parameters = JsonConvert.DeserializeObject<ConponInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (parameters == null)
                {
                    return new ToResultJson(0, "009901");
                }
                if (string.IsNullOrEmpty(parameters.Title))
                {
                    return new ToResultJson(0, "009904", "优惠券名称不能为空");
                }
                // Category must be 1, 2 or 3; any other integer, including the default 0, is
                // rejected.
                if (!(new[] { 1, 2, 3 }.Contains(parameters.Category)))
                {
                    return new ToResultJson(0, "009904", "优惠卷类型值无效，请检查");
                }
                // Category 3 and DiscountWay 3 must appear together. Category 3 with DiscountWay 1
                // fails, and so does Category 1 with DiscountWay 3. This runs before the
                // DiscountWay range check, so an out-of-range way such as 7 with Category 1 passes
                // here and is rejected further down.
                if ((parameters.Category==3&&parameters.DiscountWay!=3)||(parameters.Category!=3 && parameters.DiscountWay == 3))
                {
                    return new ToResultJson(0, "009904", "优惠方式错误，请检查");
                }
                if (parameters.Quota < 0)
                {
                    return new ToResultJson(0, "009904", "预发数量值无效");
                }
                // UseType accepts only 1 or 2.
                if (parameters.UseType!=1&&parameters.UseType!=2)
                {
                    return new ToResultJson(0, "009904", "使用类型值无效");
                }
                if (parameters.WithUseAmount < 0)
                {
                    return new ToResultJson(0, "009904", "满多少金额值无效");
                }
                // DiscountWay must be 1 to 5; the earlier pairing check has already tied way 3 to
                // category 3.
                if (!(new[] { 1, 2, 3,4,5 }.Contains(parameters.DiscountWay)))
                {
                    return new ToResultJson(0, "009904", "优惠方式值无效，请检查");
                }
                // No discount figure may be negative. Way 1 additionally needs DiscountValue above
                // zero, so a DiscountValue of 0 is rejected for way 1 but accepted for ways 2 to
                // 5.
                if ((parameters.DiscountWay == 1 && parameters.DiscountValue <= 0) || parameters.DiscountValue < 0 || parameters.DiscountStartValue < 0 || parameters.DiscountEndValue < 0)
                {
                    return new ToResultJson(0, "009904", "优惠额度值无效");
                }
                // For way 2 the random range needs start ≤ end. Equal bounds such as 5 and 5 pass,
                // while 10 and 5 fail.
                if (parameters.DiscountWay == 2 && (parameters.DiscountStartValue > parameters.DiscountEndValue))
                {
                    return new ToResultJson(0, "009904", "随机范围值无效，请检查");
                }
                // Way 3 must name the goods code it exchanges for.
                if (parameters.DiscountWay == 3 && string.IsNullOrEmpty(parameters.DiscountGoodsCode))
                {
                    return new ToResultJson(0, "009904", "兑换商品不能为空");
                }
                if (!(new[] { 1, 2, 3,4 }.Contains(parameters.ValidType)))
                {
                    return new ToResultJson(0, "009904", "有效期类型值无效，请检查");
                }
                // ValidType 2 checks the start/end range, while 3 and 4 check ValidDays. Both
                // cases then goto default so the shared receive, limit and save steps run for
                // every type. ValidType 1 falls straight into default, because the range check
                // above has already excluded other values.
                switch (parameters.ValidType)
                {
                    case 2:
                        // Both bounds must be non-negative and start must not exceed end. Start 0
                        // with end 0 passes; start 20 with end 10 fails.
                        if (parameters.ValidStartTime < 0 || parameters.ValidEndTime < 0 || parameters.ValidStartTime > parameters.ValidEndTime)
                        {
                            return new ToResultJson(0, "009904", "有效期范围无效，请检查");
                        }
                        goto default;
                    case 3:
                    case 4:
                        // Types 3 and 4 need at least one valid day; 0 or a negative count is
                        // rejected.
                        if (parameters.ValidDays <= 0)
                        {
                            return new ToResultJson(0, "009904", "领券有效天数设置有误");
                        }
                        goto default;
                    default:
                        // ReceiveMode must be 1 to 3. Modes 2 and 3 also need a ReceiveCost above
                        // zero, while mode 1 ignores ReceiveCost.
                        if (!(new[] { 1, 2, 3 }.Contains(parameters.ReceiveMode)))
                        {
                            return new ToResultJson(0, "009904", "领取方式值无效，请检查");
                        }
                        if (parameters.ReceiveMode == 2 || parameters.ReceiveMode == 3)
                        {
                            if (parameters.ReceiveCost <= 0)
                            {
                                return new ToResultJson(0, "009904", "领取条件设置无效");
                            }
                        }
                        // The limit is checked only when its flag is exactly 1; any other flag
                        // value skips the check even if LimitReceiveTotal is negative.
                        if (parameters.IsLimitReceiveTotal == 1 && parameters.LimitReceiveTotal <= 0)
                        {
                            return new ToResultJson(0, "009904", "每人限领总量设置无效");
                        }
                        // With the receive limit on, both the day window and the count must be
                        // positive. For example, 7 days and 0 count fails.
                        if (parameters.IsLimitReceive == 1)
                        {
                            if (parameters.LimitReceiveDays <= 0 || parameters.LimitReceiveCount <= 0)
                            {
                                return new ToResultJson(0, "009904", "限制领取设置项无效");
                            }
                        }
                        // The same positive-window rule applies to the usage limit when IsLimitUse
                        // is 1.
                        if (parameters.IsLimitUse == 1)
                        {
                            if (parameters.LimitUseDays <= 0 || parameters.LimitUseCount <= 0)
                            {
                                return new ToResultJson(0, "009904", "限制使用设置项无效");
                            }
                        }
                        // This comparison runs whatever IsLimitReceiveTotal holds. SendCount 100
                        // with LimitReceiveTotal 150 fails, and SendCount 100 with 100 passes.
                        if (parameters.SendCount < parameters.LimitReceiveTotal)
                        {
                            return new ToResultJson(0, "009904", "每人限领总量不能大于发行量");
                        }
                        // LimitGoodsWay is range-checked against 1 to 3 first.
                        if (!(new[] { 1, 2, 3 }.Contains(parameters.LimitGoodsWay)))
                        {
                            return new ToResultJson(0, "009904", "商品可用范围值无效，请检查");
                        }
                        // After that check, both the goods and the shop scope are set to 1 before
                        // saving, whatever value the request carried.
                        parameters.LimitGoodsWay = 1;
                        parameters.LimitShopWay = 1;
                        // An empty Id means a new coupon and is sent to Create; any other Id goes
                        // to Update. The service's ToResultJson is returned unchanged.
                        if (string.IsNullOrEmpty(parameters.Id))
                        {
                            return new ConponService(_WorkContext).Create(parameters);
                        }
                        else
                        {
                            return new ConponService(_WorkContext).Update(parameters);
                        }
                }
            }
            catch (Exception ex)
            {
                // The exception message is passed back in the result, so callers see the
                // underlying error text.
                return new ToResultJson(0, "009901",ex.Message);
            }
        }



        /// <summary>
        /// 删除优惠券
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteConpon([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // This action has no try block, so a deserialization error, or a JSON null that leaves
            // Condition null, propagates out of the action.
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            // TryGetValue leaves Id null when the key is absent, so a missing key and an empty
            // value produce the same failure code.
            if (!Condition.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            }
            
            return new ConponService(_WorkContext).Delete(Id);
        }


        /// <summary>
        /// 获取优惠券领取核销记录详情分页
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetConponLogListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                // The same dictionary is mapped onto the search DTO and is read again below for
                // the paging keys, which the DTO does not carry.
                MemConponSendInputDto condition = Condition.ConvertToEntity<MemConponSendInputDto>();
                if (condition == null)
                {
                    return new ToResultJson(0, "009901");
                }

                string page = string.Empty;
                string rows = string.Empty;
                int npage = 0;
                int nrows = 0;
                // Page defaults to "1" and Rows to "20" when absent or empty. Non-numeric values
                // return separate codes, but no range check follows, so 0 or negative numbers
                // reach the service as given.
                if (!Condition.TryGetValue("Page", out page) || String.IsNullOrEmpty(page))
                {
                    page = "1";
                }
                if (!Condition.TryGetValue("Rows", out rows) || String.IsNullOrEmpty(rows))
                {
                    rows = "20";
                }

                if (!int.TryParse(page, out npage))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(rows, out nrows))
                {
                    return new ToResultJson(0, "990002");
                }


                // UseType "1" requires ConponCode, because that value is used as a card number in
                // the lookup below.
                if (condition.UseType == "1" && string.IsNullOrEmpty(condition.ConponCode))
                {
                    return new ToResultJson(0, "009904", "核销条件不能为空");
                }

                MemCard memCard = null;
                // A member can come from MemID. When UseType is "1", the card lookup by ConponCode
                // replaces it, so that lookup wins if both are given.
                if (!string.IsNullOrEmpty(condition.MemID))
                {
                    memCard = new MemCardService(_WorkContext).GetByID(condition.MemID);
                }
                if (condition.UseType == "1")
                {
                    memCard = new MemCardService(_WorkContext).GetByCardID(condition.ConponCode);
                }
                // Status checks run only when a card with an Id was found. An unknown member
                // passes through to the log query.
                if (memCard != null && !string.IsNullOrEmpty(memCard.Id))
                {
                    if (memCard.State == 1)
                    {
                        return new ToResultJson(0, "300148", "会员已锁定");
                    }
                    if (memCard.State == 9)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                    // A PassDate of 0 or less skips the expiry test. Otherwise it is compared with
                    // DateTime.Now converted by ToShortValue, so both values must share that
                    // numeric form.
                    if (memCard.PassDate > 0 && memCard.PassDate < DateTime.Now.ToShortValue())
                    {
                        return new ToResultJson(0, "300137", "会员已过期");
                    }
                }
                int totalCount = 0;
                string errmsg = string.Empty;
                // The service reports problems through errmsg rather than an exception. Any
                // non-blank message turns into a failure, and otherwise the total and the page
                // rows are wrapped together.
                var list = new ConponSendLogService(_WorkContext).GetMemVolumeListPage(npage, nrows, out totalCount, out errmsg, condition);
                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ToResultJson(0, "009905", errmsg);
                }
                return new ToResultJson(1, "000000", "操作成功", new { totalCount = totalCount, Data = list });
            }
            catch (Exception)
            {
                // Any exception, including a malformed JSON payload, is reduced to the generic
                // failure code without its message.
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 会员核销优惠券
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson WriteOffCoupon([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string conponCode = string.Empty;
            string memid = string.Empty;
            string sendid = string.Empty;
            // Only ConponCode is required. SendID and CardID stay null when absent and are passed
            // on as they are.
            if (!Condition.TryGetValue("ConponCode", out conponCode) || string.IsNullOrEmpty(conponCode))
            {
                return new ToResultJson(0, "990026");
            }
            Condition.TryGetValue("SendID", out sendid);
            Condition.TryGetValue("CardID", out memid);

            // Upper-casing means a caller sending "abc12" is matched as "ABC12".
            conponCode = conponCode.ToUpper();
            // Only a card in state 9 blocks write-off here. A card number that finds no card does
            // not stop the call.
            if (!string.IsNullOrWhiteSpace(memid))
            {
                MemCard memCard = new MemCardService(_WorkContext).GetByCardID(memid);
                if (memCard != null&&memCard.State==9)
                {
                    return new ToResultJson(0, "009001", "会员未激活");
                }

            }
            
            return new ConponSendLogService(_WorkContext).WriteOffCoupon(conponCode, memid, sendid);
        }
        #endregion



        #region 短信

        /// <summary>
        ///获取短信模板列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSMSMsgTemplateList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string page = string.Empty;
            string rows = string.Empty;
            int npage = 0;
            int nrows = 0;
            int totalCount = 0;
            // The paging defaults and parse failure codes match the coupon log query: page 1 and
            // 20 rows unless given.
            if (!Condition.TryGetValue("Page", out page) || String.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!Condition.TryGetValue("Rows", out rows) || String.IsNullOrEmpty(rows))
            {
                rows = "20";
            }

            if (!int.TryParse(page, out npage))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out nrows))
            {
                return new ToResultJson(0, "990002");
            }
            // The filter is fixed to IsAble 1 and TempType 2, so callers cannot list templates of
            // other types through this action.
            var list = new SMSMsgTemplateService(_WorkContext).GetList(npage, nrows, out totalCount, new SMSMsgTemplateSearchDto() { 
                IsAble=1,TempType=2
            });
            return new ToResultJson(1, "000000", "操作成功", new { totalCount = totalCount, Data = list });
        }


        /// <summary>
        /// 保存短信模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveSMSMsgTemplate([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            string tempname = string.Empty;
            string tempcontent = string.Empty;
            Condition.TryGetValue("Id", out id);
            Condition.TryGetValue("TempName", out tempname);
            Condition.TryGetValue("TempContent", out tempcontent);

            // Whitespace-only names and contents count as missing. The message is set through the
            // initializer instead of the constructor's third argument.
            if (string.IsNullOrWhiteSpace(tempname))
            {
                return new ToResultJson(0, "009904") { msg = "模板名称必填" };
            }
            if (string.IsNullOrWhiteSpace(tempcontent))
            {
                return new ToResultJson(0, "009904") { msg = "模板内容必填" };
            }
            SMSMsgTemplateService service = new SMSMsgTemplateService(_WorkContext);
            // Templates saved here always get TempType 2, IsAble 1, an empty TempKey and TempCode
            // -1, matching the filter the list action uses. Only the name, content and Id come
            // from the request.
            SMSMsgTemplateInputDto input = new SMSMsgTemplateInputDto()
            {
                IsAble = 1,
                TempType = 2,
                TempKey = string.Empty,
                TempCode = -1,
                TempName = tempname,
                TempContent = tempcontent,
                Id = id
            };
            // An empty or absent Id adds a new template, and any other Id updates the one with
            // that Id.
            if (string.IsNullOrEmpty(input.Id))
            {
                return service.Add(input);
            }
            else
            {
                return service.Update(input);
            }
        }


        /// <summary>
        /// 删除短信模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteSMSMsgTemplate([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            Condition.TryGetValue("Id", out id);

            // A missing key leaves id null, which IsNullOrWhiteSpace treats the same as blank.
            if (string.IsNullOrWhiteSpace(id))
            {
                return new ToResultJson(0, "009904") { msg = "模板编号必填" };
            }
            return new SMSMsgTemplateService(_WorkContext).Delete(id);
        }


        /// <summary>
        ///发送短信
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SmsSend([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // A context State of 1 refuses sending before any parameter is read.
            if (_WorkContext.State == 1)
            {
                return new ToResultJson(0, "160106");
            }

            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string sendTime = string.Empty;
            string sendContent = string.Empty;
            Condition.TryGetValue("SendTime", out sendTime);
            Condition.TryGetValue("SendContent", out sendContent);
            #region 验证
            if (string.IsNullOrWhiteSpace(sendTime))
            {
                return new ToResultJson(0, "009904");
            }
            long sendTimeLong = 0;
            // SendTime must parse as a long. It is not range-checked and is passed to the sender
            // as sendTimeLong.
            if (!long.TryParse(sendTime, out sendTimeLong))
            {
                return new ToResultJson(0, "009904");
            }
            if (string.IsNullOrWhiteSpace(sendContent))
            {
                return new ToResultJson(0, "009904");
            }
            #endregion

            string[] mobiles;

            //筛选手机号
            string isFilter;
            Condition.TryGetValue("IsFilter", out isFilter);
            // Only the exact string "1" selects filtering. An absent key or any other value falls
            // through to the manually entered number list.
            if (isFilter == "1")//筛选发送手机号
            {
                string levelid = string.Empty;
                string shopid = string.Empty;
                string birthdayMonth = string.Empty;
                string passdateStart = string.Empty;
                string passdateEnd = string.Empty;
                string createtimeStart = string.Empty;
                string createtimeEnd = string.Empty;

                Condition.TryGetValue("LevelID", out levelid);
                Condition.TryGetValue("ShopID", out shopid);
                MemberMobilesFilterDto input = new MemberMobilesFilterDto();
                input.LevelID = levelid;
                input.ShopID = shopid;
                int intBirthdayMonth=0;
                // An absent BirthdayMonth sets the filter to null. A present numeric value must be
                // 1 to 12, so 13 or 0 fails. A present non-numeric value leaves the DTO's own
                // default in place.
                if (Condition.TryGetValue("BirthdayMonth", out birthdayMonth))
                {
                    if (int.TryParse(birthdayMonth,out intBirthdayMonth))
                    {
                        if (intBirthdayMonth > 12 || intBirthdayMonth < 1)
                        {
                            return new ToResultJson(0, "009904");
                        }
                        input.BirthdayMonth = intBirthdayMonth;
                    }
                }
                else
                {
                    input.BirthdayMonth = null;
                }

                // When the key is absent the field is set to 0. When present but non-numeric, the
                // field keeps the DTO's default instead.
                long intPassDatestart = 0;
                if (Condition.TryGetValue("PassDate_BTime", out passdateStart))
                {
                    if (long.TryParse(passdateStart, out intPassDatestart))
                    {
                        input.PassDate_BTime = intPassDatestart;
                    }
                }
                else
                {
                    input.PassDate_BTime = intPassDatestart;
                }

                long intPassDateEnd = 0;
                if (Condition.TryGetValue("PassDate_ETime", out passdateEnd))
                {
                    if (long.TryParse(passdateEnd, out intPassDateEnd))
                    {
                        input.PassDate_ETime = intPassDateEnd;
                    }
                }
                else
                {
                    input.PassDate_BTime = intPassDatestart;
                }

                // Creation-time bounds follow the same rules: absent keys give 0, unparsable
                // values leave the default, and valid numbers are copied.
                long intCretetimeStart = 0;
                if (Condition.TryGetValue("CreateTime_BTime", out createtimeStart))
                {
                    if (long.TryParse(createtimeStart, out intCretetimeStart))
                    {
                        input.CreateTime_BTime = intCretetimeStart;
                    }
                }
                else
                {
                    input.CreateTime_BTime = intCretetimeStart;
                }

                long intCreateTimeEnd = 0;
                if (Condition.TryGetValue("CreateTime_ETime", out createtimeEnd))
                {
                    if (long.TryParse(createtimeEnd, out intCreateTimeEnd))
                    {
                        input.CreateTime_ETime = intCreateTimeEnd;
                    }
                }
                else
                {
                    input.CreateTime_ETime = intCreateTimeEnd;
                }

                // The member service turns the assembled filter into the list of numbers to send
                // to.
                mobiles = new MemCardService(_WorkContext).GetMemberMobiles(input);
            }
            else//手动输入的发送手机号
            {
                string mobile;
                if (!Condition.TryGetValue("Mobiles", out mobile))
                {
                    return new ToResultJson(0, "009904");
                }
                if (string.IsNullOrWhiteSpace(mobile))
                {
                    return new ToResultJson(0, "009904");
                }
                // Splitting on commas does no trimming or de-duplication. "a, b,,a" yields "a", "
                // b", "" and "a".
                mobiles = mobile.Split(',');
            }

            string msg = string.Empty;
            // A false return means the group send failed, and its out message is appended to the
            // failure text.
            if (!new SmsSendHelper(_WorkContext).SendSmsByGroup(SmsType.SendSms, mobiles, sendContent, sendTimeLong, out msg))
            {
                return new ToResultJson(0, "160201") { msg= "短信发送失败,"+msg };
            }
            return new ToResultJson(1, "000000");
        }

        #endregion

        #region 优惠券

        /// <summary>
        ///会员获取优惠券
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemConponList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string memId = string.Empty;
            string orderType = string.Empty;
            Condition.TryGetValue("MemID", out memId);
            Condition.TryGetValue("OrderType", out orderType);
            // MemID is required. OrderType defaults to "2" when absent or empty.
            if (string.IsNullOrEmpty(memId))
            {
                return new ToResultJson(0, "990024");
            }
            if (string.IsNullOrEmpty(orderType))
            {
                orderType = "2";
            }
            // int.Parse throws on a non-numeric OrderType, and nothing here catches it. The shop
            // comes from the context, not from the request.
            var list = new ConponService(_WorkContext).MyAllowConpon(memId, _WorkContext.ShopID, int.Parse(orderType));
            return new ToResultJson(1, "000000", "操作成功", list);
        }


        /// <summary>
        ///会员获取优惠券数量
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMemConponListCount([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string memId = string.Empty;
            string orderType = string.Empty;
            Condition.TryGetValue("MemID", out memId);
            Condition.TryGetValue("OrderType", out orderType);
            // Validation and defaults match the list action above, so both actions apply the same
            // member, shop and order type.
            if (string.IsNullOrEmpty(memId))
            {
                return new ToResultJson(0, "990024");
            }
            if (string.IsNullOrEmpty(orderType))
            {
                orderType = "2";
            }
            int count = new ConponService(_WorkContext).MyAllowConponCount(memId, _WorkContext.ShopID, int.Parse(orderType));
            return new ToResultJson(1, "000000", "操作成功", count);
        }





        /// <summary>
        /// 赠送优惠券
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SendConpon([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // When the task log service reports an existing task for the arguments 16 and 0, the
            // request is refused before its parameters are even parsed.
            if (new DoTaskLogService(_WorkContext).HasTask(16, 0))
            {
                return new ToResultJson(0, "009904", "已存在进行中的任务，请等待完成");
            }
            // The payload is URL-decoded before JSON parsing. Percent-encoded JSON is accepted,
            // and a literal '+' in plain JSON becomes a space.
            var parameters = JsonConvert.DeserializeObject<SendConponDto>(HttpUtility.UrlDecode(Request.Properties["ApiActionParameters"].ToString()));
            ConponSendLogService service = new ConponSendLogService(_WorkContext);

            // When IsAnonymous is 0, both the SMS content and the member ids are required. Any
            // other value skips both checks.
            if (parameters.IsAnonymous == 0)
            {
                if (string.IsNullOrWhiteSpace(parameters.content))
                {
                    return new ToResultJson(0, "009904", "请输入短信内容");
                }
                if (string.IsNullOrWhiteSpace(parameters.ids))
                {
                    return new ToResultJson(0, "009904", "请选择会员");
                }
            }
            // The count and coupon id checks apply in every mode. A count of 0 fails, and so does
            // a blank volumeId.
            if (parameters.count <= 0)
            {
                return new ToResultJson(0, "009904", "发送数量需大于0");
            }
            if (string.IsNullOrWhiteSpace(parameters.volumeId))
            {
                return new ToResultJson(0, "009904", "请选择优惠券");
            }
            return service.SendConpon(parameters);
        }


        /// <summary>
        /// 核销优惠券查询电子券信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindConsumeConponInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // The dictionary is mapped onto the search DTO, and only ConponCode is checked before
            // the service call.
            ConsumeConponInfoSearchDto condition = Condition.ConvertToEntity<ConsumeConponInfoSearchDto>();
            if (string.IsNullOrWhiteSpace(condition.ConponCode))
            {
                return new ToResultJson(0, "990026");
            }
            // ConponCode is upper-cased the same way as in the write-off action, so lookups and
            // write-offs see the same code form.
            condition.ConponCode = condition.ConponCode.ToUpper();

            return new ConponSendLogService(_WorkContext).FindConsumeConponInfo(condition);
        }


        /// <summary>
        /// 核销总次数查询
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindConponSendUsedCount()
        {
            // This action takes no body argument and relies only on the request properties.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string conponId = string.Empty;
            Condition.TryGetValue("ConponID", out conponId);
            // A missing or empty ConponID is rejected before any query runs.
            if (string.IsNullOrEmpty(conponId))
            {
                return new ToResultJson(0, "009904", "优惠券ID不能为空");
            }
            return new ConponSendLogService(_WorkContext).FindConponSendUsedCount(conponId);
        }

        #endregion


        #region 预约

        /// <summary>
        /// 获取预约配置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReservationSettings()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // No request parameters are read; the settings come from the context's service.
            var reservationSettings = new ReservationSettingsService(_WorkContext).Get();
            return new ToResultJson(1, "000000", "操作成功", reservationSettings);
        }


        #endregion

        #region 礼品卡
        /// <summary>
        /// 获取礼品卡段号
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGiftCardSection([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            Condition.TryGetValue("Id", out Id);
            // A missing key leaves Id null and is rejected with the same message as an empty one.
            if (string.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990024", "礼品卡编号不能为空");
            }
            GiftCardSectionDto data = new MarketingGiftcardService(_WorkContext).GetOutDtoById(Id);
            return new ToResultJson(1, "000000", "操作成功", data);
        }



        /// <summary>
        /// 新建段号并添加卡记录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveSectionNo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The payload is deserialized straight into the section entity without any field
            // validation here.
            var Condition = JsonConvert.DeserializeObject<MarketingGiftcardSection>(Request.Properties["ApiActionParameters"].ToString());

            ToResultJson result = new MarketingGiftcardService(_WorkContext).SaveSectionNo(Condition);
            // The service's own ToResultJson is nested as data inside a success result, so the
            // outer code is 1 even when the nested result reports failure. Callers must inspect
            // the nested result.
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 更新礼品卡段号状态
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson UpdateSectionNo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Condition = JsonConvert.DeserializeObject<SectionStateDto>(Request.Properties["ApiActionParameters"].ToString());
            // The state update follows the same pattern: the service result becomes the data of an
            // outer success result.
            ToResultJson result = new MarketingGiftcardService(_WorkContext).UpdateSectionNo(Condition);
            return new ToResultJson(1, "000000", "操作成功", result);
        }


        #endregion
    }
}
