/*
 * Validates and queues a bulk coupon send, and also creates, removes, deletes and pages coupon
 * send logs. SendConpon checks the SMS or WeChat prerequisites for named recipients, rejects
 * missing, deleted or expired coupons, fills placeholders in the message text and resolves the
 * recipient members. It then checks the remaining quota and records a type-16 task carrying the
 * input and the member list instead of sending anything itself. The remaining quota is held as a
 * single value in a cache list keyed by company code and coupon id, which DelMemconpon raises
 * again after a committed delete. Every write commits through the unit of work and writes an
 * operation log whether or not the commit succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using System;
using Luck.Garvetra.Domain.Entities;
using System.Data;
using Luck.Garvetra.Data;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 优惠券发送记录业务逻辑
    /// </summary>
    public partial class ConponSendLogService : ServiceBase
    {
        /// <summary>
        /// 发送优惠券
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SendConpon(SendConponDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();
            WxPushMsgTemplateService wxPushMsgTemplateService = new WxPushMsgTemplateService(this._WorkContext);
            string[] strArrays = null;
            // IsAnonymous 0 means explicit member ids are supplied, and only then do the notice
            // checks run; for anonymous sends strArrays stays null and is never read.
            if (inputDto.IsAnonymous == 0)
            {
                // Only the trailing comma is stripped, so "a,b," gives two ids, while "a,,b" still
                // yields an empty middle entry.
                strArrays = inputDto.ids.TrimEnd(new char[] { ',' }).Split(new char[] { ',' });
                //判断是否开启了短信功能
                if (inputDto.ShortNotice == 1)
                {
                    if (_WorkContext.SmsState == 0)
                    {
                        return new ToResultJson(0, "009902", "未开通短信功能");
                    }
                    //判断群发优惠券短信通知是否启用
                    var sMSMsgTemplateOutputDto = new SMSMsgTemplateService(this._WorkContext).GetTemplateMsg("YHQQFTZ");
                    // A missing template does not block the send; only a template that exists with
                    // IsAble 0 does.
                    if (sMSMsgTemplateOutputDto != null && sMSMsgTemplateOutputDto.IsAble == 0)
                    {
                        return new ToResultJson(0, "009902", "未启用群发优惠券短信通知");
                    }
                    if (string.IsNullOrEmpty(_WorkContext.SmsEvent))
                    {
                        return new ToResultJson(0, "140204");
                    }
                    var shopSmsCount = _ShopRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id == _WorkContext.ShopID);
                    if (shopSmsCount != null)
                    {
                        // The SMS balance is compared with the raw id count, one message per id,
                        // so a balance of 50 rejects 60 ids even if some ids later match no
                        // member.
                        if (shopSmsCount[0].MessageNumber < strArrays.Length)
                        {
                            return new ToResultJson(0, "140203");
                        }
                    }
                }
                if (inputDto.WxNotice == 1)
                {
                    // A WeChat notice needs both an authorized app id and the member coupon
                    // arrival template; either missing rejects the whole request.
                    if (string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID))
                    {
                        return new ToResultJson(0, "140206");
                    }
                    //判断会员优惠券到账通知是否开通
                    var templatehyyhqzs = wxPushMsgTemplateService.GetTemplateMsg(_WorkContext.CompID, "HYYHQZS");
                    if (templatehyyhqzs == null)
                    {
                        return new ToResultJson(0, "140205");
                    }
                }
            }
            //计算有效期内容
            ConponService conponService = new ConponService(this._WorkContext);
            ShopInfoService shopService = new ShopInfoService(this._WorkContext);
            MemCardService memCardService = new MemCardService(this._WorkContext);
            ConponInfo conpon = conponService.GetByID(inputDto.volumeId);
            if (conpon == null || conpon.IsDelete != 0)
            {
                return new ToResultJson(0, "140001");
            }
            if (conpon.ValidType == 2)
            {
                // Only fixed-range coupons can expire here; the other validity types are computed
                // relative to today.
                if (conpon.ValidEndTime < DateTimeExtension.ToShortValue(DateTime.Now))
                {
                    return new ToResultJson(0, "009902", "优惠券已过期");
                }
            }
            string validDays = "";
            if (conpon.ValidType == 1)
            {
                validDays = "永久有效";
            }
            else if (conpon.ValidType == 2)
            {
                // The stored start and end values are cut to their first eight digits and
                // hyphenated after the year and month, turning yyyyMMdd into yyyy-MM-dd.
                validDays = conpon.ValidStartTime.ToString().Substring(0, 8).Insert(4, "-").Insert(7, "-") + "至" + conpon.ValidEndTime.ToString().Substring(0, 8).Insert(4, "-").Insert(7, "-");
            }
            else if (conpon.ValidType == 3)
            {
                // With ValidDays 30, type 3 runs from today to today plus 30 days, and type 4 from
                // tomorrow to today plus 31 days.
                validDays = DateTime.Now.ToString("yyyy-MM-dd") + "至" + DateTime.Now.AddDays(conpon.ValidDays).ToString("yyyy-MM-dd");
            }
            else if (conpon.ValidType == 4)
            {
                validDays = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "至" + DateTime.Now.AddDays(conpon.ValidDays + 1).ToString("yyyy-MM-dd");
            }

            // Each placeholder is replaced only when present, so the shop lookup for the phone
            // number happens only if the text asks for it.
            inputDto.content = inputDto.content.Contains("[有效期]") ? inputDto.content.Replace("[有效期]", validDays) : inputDto.content;
            inputDto.content = inputDto.content.Contains("[公司]") ? inputDto.content.Replace("[公司]", this._WorkContext.ShopName) : inputDto.content;
            inputDto.content = inputDto.content.Contains("[店面电话]") ? inputDto.content.Replace("[店面电话]", shopService.GetByID(this._WorkContext.ShopID).LinkMobile) : inputDto.content;
            inputDto.content = inputDto.content.Contains("[券名]") ? inputDto.content.Replace("[券名]", conpon.Title) : inputDto.content;
            inputDto.content = inputDto.content.Contains("[最低消费]") ? inputDto.content.Replace("[最低消费]", conpon.WithUseAmount.ToString("#0.00")) : inputDto.content;

            List<MemCard> MemList = null;
            if (inputDto.IsAnonymous == 0)
            {
                // Only ids belonging to this company and not deleted survive, so unknown ids
                // silently drop out of the count below.
                MemList = this._MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && strArrays.Contains(p.Id) && p.IsDelete == 0);
            }
            else
            {
                // An anonymous send uses one placeholder member with Id "0", so the quota needed
                // equals inputDto.count.
                MemList = new List<MemCard>();
                MemList.Add(new MemCard()
                {
                    Id = "0",
                    CompID = _WorkContext.CompID
                });
            }
            if (MemList != null && MemList.Any())
            {
                // Quota needed is per-member count times members, e.g. 2 coupons for 30 members
                // needs 60.
                int QtyCount = inputDto.count * MemList.Count;

                //所有有效进行中的优惠券发放    然后判断   发放数量不足就返回提示
                string key = string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conpon.Id);

                // The value is popped and pushed back so the list keeps one entry; when empty it
                // is rebuilt as Quota minus this company's non-transferred send logs for the
                // coupon, e.g. 100 minus 40 gives 60.
                var redisQty = LuckCache.CacheInstance.ListLeftPop(key);
                if (string.IsNullOrWhiteSpace(redisQty))
                {
                    var sendConpon = this._ConponSendLogRepository.GetAll(false).Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conpon.Id && p.IsTransferred == 0);
                    if (sendConpon != null && sendConpon.Any())
                    {
                        redisQty = (conpon.Quota - sendConpon.Count()).ToString();
                    }
                    else
                    {
                        redisQty = conpon.Quota.ToString();
                    }
                }
                int qty = 0;
                // An unparsable value leaves qty at 0, so any positive request is then rejected as
                // insufficient.
                int.TryParse(redisQty, out qty);
                // The remaining count is stored back unchanged; this method reserves nothing, so
                // the check only guards against quota already used.
                LuckCache.CacheInstance.ListRightPush(key, qty);

                if (QtyCount > qty)
                {
                    return new ToResultJson(0, "009902", "优惠券发送数量不足");
                }

                DoTaskLogService logService = new DoTaskLogService(_WorkContext);
                // Only one type-16 task may be in progress at a time; the serialized input, with
                // placeholders already substituted, and the member list travel inside the task.
                if (!logService.HasTaskDoing(16))
                {
                    return logService.Add(new Domain.Entities.DoTaskLog()
                    {
                        MainCloumns = inputDto.ToJson(),
                        ChildCloumns = MemList.ToJson(),
                        TaskType = 16,
                        TaskState = 1,
                        TaskName = "批量发送优惠券"
                    });
                }
                else
                {
                    return new ToResultJson(0, "009902", "系统中存在正在进行中的发送优惠券任务，请等待完成后再进行此操作。");
                }
            }
            // Reached when none of the supplied ids matched a live member of this company.
            return new ToResultJson(0, "009905", "会员信息不存在");
        }

        /// <summary>
        /// 添加发送记录
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(ConponSendLog inputDto)
        {
            var result = new ToResultJson();
            var saveDto = new ConponSendLog();
            // Fields are copied from the input, then the id is replaced by a generated one and
            // creator and tenant are stamped from the current user.
            saveDto.InjectFrom(inputDto);
            saveDto.Id = IdWorker.Current.nextId();
            saveDto.Create(this._WorkContext.User);
            saveDto.SetTenantId(this._WorkContext.User);
            _ConponSendLogRepository.Create(saveDto);
            // Status is 1 only if the commit succeeds; the log entry records that status either
            // way.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, saveDto, ActionsType.Add, I18n.T("优惠券发送"), "", Convert.ToByte(result.status));
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 删除优惠券发放
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var result = new ToResultJson();
            var planInfo = this.GetByID(id);
            if (planInfo == null)
            {
                return new ToResultJson(0, "140001", "您删除的数据未找到");
            }
            // The record is marked through Remove and saved with Update rather than deleted from
            // the repository.
            planInfo.Remove(this._WorkContext.User);
            this._ConponSendLogRepository.Update(planInfo);

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, planInfo, ActionsType.Delete, I18n.T("优惠券管理"), "", Convert.ToByte(result.status));
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 删除会员优惠券
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson DelMemconpon(string id)
        {
            var entity = GetByID(id);
            if (entity == null)
            {
                return new ToResultJson(0, "140001");
            }
            var conponService = new ConponService(this._WorkContext);

            // Deleting the send log and decrementing the coupon's SendCount go into the same
            // commit.
            var conponInfo = conponService.GetByID(entity.ConponID);
            //删除
            this._ConponSendLogRepository.Delete(entity);
            //优惠券已发送数量修改
            conponInfo.SendCount = conponInfo.SendCount - 1;
            this._ConponInfoRepository.Update(conponInfo);


            var result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, entity, ActionsType.Delete, I18n.T("优惠券管理"), "删除会员优惠券", Convert.ToByte(result.status));

            if (result.status == 1)
            {
                string key = string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, conponInfo.Id);
                var redisQty = LuckCache.CacheInstance.ListLeftPop(key);
                // An empty cache is left empty, so the next send rebuilds the count from the quota.
                if (!string.IsNullOrWhiteSpace(redisQty))
                {
                    // A committed delete returns one unit to the cached remaining quota, mirroring
                    // the check in SendConpon.
                    int qty = int.Parse(redisQty) + 1;
                    LuckCache.CacheInstance.ListRightPush(key, qty);
                }

                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 分页查询本店未转赠的优惠券发送记录
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">每页条数</param>
        /// <param name="total">总条数</param>
        /// <returns></returns>
        public List<ConponSendLog> GetByPaged(int page, int rows, out int total)
        {
            
            // Only this shop's non-transferred logs are paged; total is counted before paging, and
            // page is 1-based, so page 3 with 20 rows skips 40.
            var result = this.GetAll().Where(p => p.ShopID == this._WorkContext.ShopID && p.IsTransferred == 0);
            total = result.Count();
            return result.Skip((page - 1) * rows).Take(rows).ToList();
        }

    }
}
