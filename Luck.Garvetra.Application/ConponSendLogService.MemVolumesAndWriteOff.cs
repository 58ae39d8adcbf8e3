/*
 * Lists a member's current coupon records one page at a time and redeems coupons by code, always
 * within the company in _WorkContext. GetMemVolumeListPage filters send records by member, use
 * type and today's time-of-use rules, then joins each row on the page with its coupon definition
 * and member card. WriteOffCoupon checks the member, each matching send record and its coupon
 * definition, then stages stock, use-count, state and use-log changes on the repositories, and
 * _UnitOfWork commits them together. After a successful commit it runs the queued WeChat card
 * consume calls and commits again. It then notifies an external coupon sync for codes longer than
 * eight characters, but only under one agent account.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Newtonsoft.Json;
using Luck.Common.Log4Net;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;
using Luck.Common.Couponsync;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 用户优惠券表 服务类库
    /// </summary>
    public partial class ConponSendLogService : ServiceBase
    {
        /// <summary>
        /// page is 1-based. total receives the filtered count before paging. msg is set only when a
        /// coupon-code lookup found records that the time-of-use rule then removed.
        /// </summary>
        public List<ConponSendOutDto> GetMemVolumeListPage(int page, int rows, out int total, out string msg, MemConponSendInputDto model)
        {
            msg = string.Empty;
            total = 0;
            // nowDate uses the same short numeric form as EndTime, so records whose end has passed
            // drop out, and transferred records are left out too.
            var nowDate = DateTime.Now.ToShortValue();

            MemCard member = null;

            var data = _ConponSendLogRepository.GetAll().Where(p => p.EndTime >= nowDate && p.CompID == _WorkContext.CompID && p.IsTransferred == 0);
            if (!string.IsNullOrEmpty(model.MemID))
            {
                data = data.Where(m => m.MemID == model.MemID);
            }
            bool isFind = false;
            // For use type "1", model.ConponCode may be a member card ID or a coupon code. A card
            // is tried first. If none is found, the value is matched as a coupon code and isFind
            // records that, so an empty result can be explained later.
            if (model.UseType == "1") //只能显示未使用的优惠券
            {
                data = data.Where(m => m.State == 0);
                member = new MemCardService(_WorkContext).GetByCardID(model.ConponCode);
                if (member != null && !string.IsNullOrEmpty(member.Id))
                {
                    data = data.Where(m => m.MemID == member.Id);
                }
                else
                {
                    data = data.Where(m => m.ConponCode == model.ConponCode);
                    isFind = true;
                }
            }
            else if (model.UseType == "2")//领取优惠券
            {
                // For use type "2", states 1 and 3 are excluded, and WriteOffCoupon sets state 1
                // on redemption. Any other use type adds no state filter.
                data = data.Where(m => m.State != 1 && m.State != 3);
            }

            if (data == null || !data.Any())
            {
                return new List<ConponSendOutDto>();
            }

            // Only coupon definitions that are not deleted are loaded. Send records whose
            // definition is missing stay in data and in total, but their rows get no Title,
            // validity or amount fields.
            var conponids = data.Select(p => p.ConponID).ToArray();
            var conponData = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && conponids.Contains(p.Id) && p.IsDelete == 0);
            if (conponData == null || !conponData.Any())
            {
                return new List<ConponSendOutDto>();
            }

            var memberServ = new MemCardService(_WorkContext);
            var serv = new ConponService(_WorkContext);
            List<string> conponIds = new List<string>();
            // Coupons limited to certain times of use (LimitDateTimeWay 1) that fail
            // CheckLimitDateTime right now are collected, so their send records can be dropped
            // from the list.
            if (conponData.Any(p => p.LimitDateTimeWay == 1))
            {
                foreach (var item in conponData.Where(p => p.LimitDateTimeWay == 1).ToList())
                {
                    if (!serv.CheckLimitDateTime(item.LimitDateTimeWay, item.LimitDateTime))
                    {
                        conponIds.Add(item.Id);
                    }
                }
            }
            if (conponIds != null && conponIds.Any())
            {
                data = data.Where(p => !conponIds.Contains(p.ConponID));
            }
            if (data == null || !data.Any())
            {
                // This message appears only on the coupon-code path. The earlier check already
                // returned if that code matched nothing, so here the time-of-use limit removed
                // every match.
                if (isFind)
                {
                    msg = string.Format("优惠券[{0}]今日不可核销使用", model.ConponCode);
                }
                return new List<ConponSendOutDto>();
            }

            total = data.Count();
            // Rows are ordered by Id, newest first. For example, page 3 with rows 20 skips 40
            // records and takes the next 20.
            var pdata = data.OrderByDescending(m => m.Id).Skip((page - 1) * rows).Take(rows).ToList();
            var listmodel = new List<ConponSendOutDto>();
            foreach (var item in pdata)
            {
                if (!string.IsNullOrWhiteSpace(item.ConponID))
                {
                    var conponinfo = conponData.FirstOrDefault(p => p.Id == item.ConponID);
                    ConponSendOutDto model2 = new ConponSendOutDto();
                    if (!string.IsNullOrWhiteSpace(item.MemID))
                    {
                        // member acts as a one-entry cache. It is looked up again only when the
                        // row's MemID differs from the last one, so consecutive rows for one
                        // member share a lookup, and on the card path the card's member serves
                        // directly.
                        if (member == null || member.Id != item.MemID)
                        {
                            member = memberServ.GetByID(item.MemID);
                        }
                        if (member != null)
                        {
                            model2.Mobile = member.Mobile;
                            model2.CardName = member.CardName;
                            model2.MemID = member.Id;
                        }
                    }
                    if (conponinfo != null)
                    {
                        model2.Title = conponinfo.Title;
                        model2.ValidStartTime = item.StartTime;
                        model2.ValidEndTime = item.EndTime;
                        // A StartTime equal to the short value of DateTime.MinValue forces
                        // ValidType 1. Otherwise the coupon's own ValidType is used.
                        model2.ValidType = item.StartTime == DateTime.MinValue.ToShortValue() ? 1 : conponinfo.ValidType;
                        model2.UseType = conponinfo.UseType;
                        model2.WithUseAmount = conponinfo.WithUseAmount;
                    }
                    model2.ConponCode = item.ConponCode;
                    model2.State = item.State;
                    model2.SendTime = item.SendTime;
                    model2.UseTime = item.UseTime;
                    model2.Category = item.Category;
                    model2.Quota = item.Quota;
                    model2.ConponSendId = item.Id;
                    listmodel.Add(model2);
                }
            }
            return listmodel;
        }

        /// <summary>
        /// conponCode and sendID are comma-separated lists, and CardID is optional. Failures return
        /// status 0 with an error code, and nothing is committed.
        /// </summary>
        public ToResultJson WriteOffCoupon(string conponCode, string CardID, string sendID)
        {
            long nowtime = DateTime.Now.ToShortValue();
            // The member filter and the ownership check below apply only when CardID finds a card
            // with a non-empty Id. If no card is found, member becomes null and codes are not
            // restricted to one member.
            MemCard member = new MemCard();
            if (!string.IsNullOrEmpty(CardID))
            {
                member = new MemCardService(_WorkContext).GetByCardID(CardID);
                if (member != null)
                {
                    // A PassDate of 0 means no expiry. Any other value is compared with the
                    // current short time value.
                    if (member.PassDate > 0 && member.PassDate < DateTime.Now.ToShortValue())
                    {
                        return new ToResultJson(0, "990027", "会员已过期，无法核销卡券！");
                    }
                    if (member.IsDelete != 0)
                    {
                        return new ToResultJson(0, "990027", "会员已删除，无法核销卡券！");
                    }
                    if (member.State != 0)
                    {
                        return new ToResultJson(0, "990027", "会员已锁定，无法核销卡券！");
                    }
                }
            }
            var conponCodeList = new List<string>();
            // Parts are not trimmed, so "A, B" yields " B", which matches no code.
            conponCodeList = conponCode.Split(',').ToList();
            List<ConponUseLog> listusedlog = new List<ConponUseLog>();//使用日志
            List<ConponSendLog> senderList = new List<ConponSendLog>();
            List<Action> wxConsumeList = new List<Action>();
            // Only records that are not redeemed (state not 1 or 3) and not transferred in this
            // company are eligible.
            var datasend = _ConponSendLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && conponCodeList.Contains(p.ConponCode) && p.State != 1 && p.State != 3 && p.IsTransferred == 0);
            if (member != null && !string.IsNullOrEmpty(member.Id))
            {
                datasend = datasend.Where(p => p.MemID == member.Id);
            }
            if (!string.IsNullOrEmpty(sendID))
            {
                var sendIDList = new List<string>();
                // sendID narrows the batch further to specific send record Ids.
                sendIDList = sendID.Split(',').ToList();
                datasend = datasend.Where(p => sendIDList.Contains(p.Id));
            }
            // Codes that match no send record are skipped without any error. If none match,
            // nothing is processed and the call reports failure. The first failing coupon
            // aborts the whole batch.
            foreach (var log in datasend.ToList())
            {
                if (log == null)
                {
                    return new ToResultJson(0, "990027");
                }
                // A record outside its own start and end window fails with 300141.
                if (log.StartTime > nowtime || log.EndTime < nowtime)
                {
                    return new ToResultJson(0, "300141");
                }


                var conpon = _ConponInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == log.ConponID);
                if (conpon == null || string.IsNullOrEmpty(conpon.Id))
                {
                    return new ToResultJson(0, "990028");
                }

                // The record's own member is checked even when no CardID was given, so a code
                // cannot be redeemed for an expired, deleted or locked member.
                var mem = new MemCardService(_WorkContext).GetByIDNoCheckDelete(log.MemID);
                if (mem != null)
                {
                    if (mem.PassDate > 0 && mem.PassDate < DateTime.Now.ToShortValue())
                    {
                        return new ToResultJson(0, "990027", "会员已过期，无法核销卡券！");
                    }
                    if (mem.IsDelete != 0)
                    {
                        return new ToResultJson(0, "990027", "会员已删除，无法核销卡券！");
                    }
                    if (mem.State != 0)
                    {
                        return new ToResultJson(0, "990027", "会员已锁定，无法核销卡券！");
                    }
                }

                //核销时检查会员与优惠券关系
                if (!string.IsNullOrEmpty(CardID) && member != null && !string.IsNullOrEmpty(member.Id) && member.Id != log.MemID)
                {
                    return new ToResultJson(0, "990027", "该优惠券不属于该会员");
                }

                // With LimitShopWay 2, the current shop must appear in LimitShop. With way 3,
                // appearing there blocks use.
                if ((conpon.LimitShopWay == 2 && conpon.LimitShop.IndexOf(_WorkContext.ShopID) < 0) || (conpon.LimitShopWay == 3 && (conpon.LimitShop ?? string.Empty).IndexOf(_WorkContext.ShopID) > -1))
                {
                    return new ToResultJson(0, "990029");
                }

                //检查是否有限制使用
                if (conpon.IsLimitUse == 1)
                {
                    // The window starts LimitUseDays days ago in the long time form that
                    // CreateTime uses. Logs staged earlier in this batch are counted too, because
                    // they are not committed yet. For example, with LimitUseCount 2, one committed
                    // log in the window plus one earlier code in the same batch for the same
                    // member and coupon gives cnt 2, and the call fails.
                    var starttime = DateTime.Now.AddDays(0 - conpon.LimitUseDays).ToLongValue();
                    var cnt = _ConponUseLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.CreateTime >= starttime && p.ConponID == conpon.Id && p.MemID == log.MemID).Count()
                        + listusedlog.Where(p => p.CompID == _WorkContext.CompID && p.CreateTime >= starttime && p.ConponID == conpon.Id && p.MemID == log.MemID).Count();
                    if (cnt >= conpon.LimitUseCount)
                    {
                        return new ToResultJson(0, "990031");
                    }
                }

                //时间检查
                if (conpon.LimitDateTimeWay == 1 && !new ConponService(_WorkContext).CheckLimitDateTime(conpon.LimitDateTimeWay, conpon.LimitDateTime))
                {
                    return new ToResultJson(0, "300142", "当前时间不能使用该优惠券");
                }


                #region 指定商品
                // DiscountWay 3 exchanges one specific goods item. Only physical goods (GoodsType
                // 1) need stock in the current shop, and one unit is taken, logged as ActionType
                // 12 with BillCode set to the send record Id.
                if (conpon.DiscountWay == 3)
                {
                    var goodsinfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == conpon.DiscountGoodsCode && p.IsDelete == 0);

                    if (goodsinfo == null)
                    {
                        return new ToResultJson(0, "220105", "商品不存在");
                    }
                    //实物商品需要检查
                    if (goodsinfo.GoodsType == 1)
                    {
                        var goodsStock = _GoodsStockRepository.Single(p => p.GoodsID == conpon.DiscountGoodsCode && p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);
                        if (goodsStock == null || goodsStock.StockNum < 1)
                        {
                            return new ToResultJson(0, "300209", "商品库存不足");
                        }

                        GoodsStockChangeLog model = new GoodsStockChangeLog
                        {
                            Id = IdWorker.Current.nextId(false, 0),
                            BillCode = log.Id,
                            ActionType = 12,
                            GoodsID = goodsinfo.Id,
                            GoodsCode = goodsinfo.GoodsCode,
                            GoodsName = goodsinfo.GoodsName,
                            BatchCode = "0",
                            ShopID = _WorkContext.ShopID,
                            ChangeShopID = _WorkContext.ShopID,
                            Remark = I18n.T("优惠券核销出库"),
                            OldQty = goodsStock.StockNum,
                            ChangeQty = 1,
                            SpecsId = string.Empty
                        };
                        goodsStock.StockNum = goodsStock.StockNum - 1;
                        // NewQty is read after the decrement, so an OldQty of 5 gives a NewQty of
                        // 4.
                        model.NewQty = goodsStock.StockNum;
                        model.Create(_WorkContext.User);
                        _GoodsStockChangeLogRepository.Create(model);
                        _GoodsStockRepository.Update(goodsStock);
                    }
                }
                #endregion
                // UsedCount grows once per redeemed record, and the update waits for the final
                // commit.
                conpon.UsedCount = conpon.UsedCount + 1;
                _ConponInfoRepository.Update(conpon);

                var nowtime2 = DateTime.Now.ToLongValue();
                // State 1 removes the record from both queries' state filters, so a second call
                // cannot redeem it again.
                log.State = 1;
                log.UseTime = nowtime2;
                senderList.Add(log);
                _ConponSendLogRepository.Update(log);

                ConponUseLog info = new ConponUseLog();
                info.Id = IdWorker.Current.nextId(false, 0);
                info.ConponSendID = log.Id;
                info.ConponID = log.ConponID;
                info.MemID = log.MemID;
                // With no order here, OrderID and BillCode both point to the send record Id.
                info.OrderID = log.Id;
                info.BillCode = log.Id;
                info.ConponQuota = log.Quota;
                info.CompID = _WorkContext.CompID;
                info.ShopID = _WorkContext.ShopID;
                info.CreateUid = _WorkContext.User.UID;
                info.CreateTime = nowtime2;
                listusedlog.Add(info);
                _ConponUseLogRepository.Create(info);

                #region 电子卡券:将此券同步至微信卡券核销
                // The WeChat card is consumed only when a card is mapped to this coupon and the
                // code has a use log in state 2. The call is made after the local commit succeeds.
                // On success that log moves to state 3. If the call fails, the local redemption
                // still goes ahead.
                WxCardTicket wxcard = _WxCardTicketRepository.Single(p => p.VolumeID == log.ConponID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                var cardticketlog = _WxCardTicketUseLogRepository.Single(p => p.CardTicketCode == log.ConponCode && p.State == 2 && p.CompID == _WorkContext.CompID);
                if (wxcard != null && !string.IsNullOrEmpty(wxcard.Id) && cardticketlog != null && !string.IsNullOrEmpty(cardticketlog.Id))
                {
                    // The lambda captures this iteration's cardticketlog, wxcard and nowtime2, so
                    // each queued call consumes its own code and stamps the redemption time.
                    wxConsumeList.Add(() =>
                    {
                        if (WxApiHelper.CardConsume(cardticketlog.CompID, wxcard.card_id, cardticketlog.CardTicketCode).errcode == 0)
                        {
                            cardticketlog.State = 3;
                            cardticketlog.UseTime = nowtime2;
                            _WxCardTicketUseLogRepository.Update(cardticketlog);
                        }
                    });
                }
                #endregion
            }

            // Reached when no code matched an eligible record. The call fails with 990027 and
            // there is nothing to commit.
            if (!senderList.Any())
            {
                return new ToResultJson(0, "990027");
            }

            var result = new ToResultJson();
            // Stock changes, coupon use counts, coupon states and use logs all reach the database
            // only here, in one commit. Any earlier return discards all of them. The WeChat
            // consume calls go out only after this commit succeeds.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                result.code = "000000";
                result.msg = "操作成功";
                if (wxConsumeList.Any())
                {
                    foreach (var consume in wxConsumeList)
                    {
                        consume();
                    }
                    // The second commit saves the state-3 updates made by the consume calls. Its
                    // result is not checked and does not change the returned status.
                    _UnitOfWork.Commit();
                }
                foreach (var c in senderList)
                {
                    // Only codes longer than eight characters under the one matching agent account
                    // are sent. Order and money fields go out empty or zero.
                    if (c.ConponCode.Length > 8 && !string.IsNullOrWhiteSpace(_WorkContext.AgentAccount) && _WorkContext.AgentAccount == "fengfu")
                    {
                        LuckCouponsyncResponse modelsync = new LuckCouponsyncResponse();
                        try
                        {
                            modelsync.compid = _WorkContext.CompID;
                            modelsync.couponlog_id = c.Id;
                            modelsync.coupon_no = c.ConponCode;
                            modelsync.verify_datetime = c.UseTime.ToString();
                            modelsync.order_no = "";
                            modelsync.total_money = 0;
                            modelsync.discount_money = 0;
                            modelsync.coupon_amount = 0;
                            LuckCouponsync.LuckCounponSync(modelsync);
                        }
                        catch (Exception err)
                        {
                            // A failed notification is only logged, and the local redemption
                            // stands because it is already committed.
                            LoggerHelper.Error($"优惠券核销通知第三方--接口失败：" + err.Message + $",参数:{JsonConvert.SerializeObject(modelsync)}");
                        }
                    }
                }
            }
            else
            {
                // A failed commit returns status 0, and no WeChat consume or external notification
                // runs.
                result.code = "999999";
                result.msg = "操作失败";
            }

            return result;
        }
    }
}
