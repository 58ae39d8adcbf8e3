/*
 * Imports a batch of members and soft-deletes members for the current company. For the import, the
 * company's live members and daughter cards are loaded first. Each row is then checked for a
 * duplicate mobile, card number, plate, identity number or card-face number, and for a usable
 * level. For each clean row, a member, an account and, depending on the amounts, top-up,
 * money-log, point-log, card-sale, payment and custom-field records are created through the
 * repositories. Both methods call _UnitOfWork.Commit once at the end and then record the outcome
 * with CreateLog.
 */
using EmitMapper;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Common.Utility;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using System.Security.Cryptography;
using Omu.ValueInjecter;
using Microsoft.JScript;
using Luck.Weixin.Application;
using System.Linq.Expressions;
using Luck.Garvetra.Data;
using System.IO;
using System.Threading;
using Luck.Weixin.DTO;
using Luck.Common.Extensions;
using Luck.Garvetra.NPOI;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {







        #region 批量会员管理

        /// <summary>
        /// 批量会员管理
        /// </summary>
        /// <param name="memlist">导入的会员列表</param>
        /// <param name="dicErr">按行记录的错误信息</param>
        /// <returns>添加成功或失败</returns>
        public bool SaveMemberCustomBulkImport(List<MemCardInputDto> memlist, ref Dictionary<string, string> dicErr)
        {
            // A null list returns false before any lookup. An empty list skips the loop, still
            // commits, and returns the commit result.
            if (memlist == null)
            {
                return false;
            }
            var paraCache = new SysArgumentService(this._WorkContext).GetCacheByCompID();
            // Only members that are not deleted are loaded. Accepted rows are appended to this
            // list further down, so later rows are also checked against rows accepted earlier in
            // the same batch.
            var memList = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0).ToList();
            // Daughter cards are loaded once and are never updated during the loop. A value
            // repeated between two imported rows is therefore caught only through memList, not
            // through this collection.
            var daughtermemList = _MemberDaughterCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            // If a row names no valid level, this registration default level is used instead. If
            // there is no default either, the row fails.
            var defaultLevel = new MemberLevelService(_WorkContext).GetRegDefaultLevel();
            // bResult turns false on the first failing row and never turns back. A single bad row
            // therefore skips the Commit at the end, even though earlier clean rows already
            // created their entities.
            bool bResult = true;
            // The error key for the n-th item is n + 3, because errRow starts at 4 and grows by
            // one for every item, valid or not. For example, the third list item reports under key
            // "6".
            int errRow = 4;
            foreach (var item in memlist)
            {
                // bErr stays true only while the row has no error. Any failed check sets it false,
                // which makes the row be skipped after all checks have run, so one row can collect
                // several messages.
                bool bErr = true;
                MemberLevelDto memberLevelDto = null;
                // When IsAllowPhoneRepeat is not 0, the checks below compare the fixed literal
                // instead of the row's own mobile.
                string Mobile = paraCache.IsAllowPhoneRepeat == 0 ? item.Mobile : "/****/";
                if (!string.IsNullOrWhiteSpace(Mobile))
                {
                    if (memList.Any(p => p.Mobile == Mobile))
                    {
                        bResult = false;
                        bErr = false;
                        // The first error of a row adds an entry with the row prefix. Each later
                        // error of the same row is appended to that entry, separated by a comma.
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，手机号(重复)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 手机号(重复) ", errRow.ToString()));
                        }
                    }
                    if (daughtermemList != null && daughtermemList.Any(p => p.DauMobile == Mobile))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，手机号(重复,子卡中存在)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 手机号(重复,子卡中存在) ", errRow.ToString()));
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(item.CardID))
                {
                    // A card number counts as taken if it matches an existing member's CardID or
                    // OutCardID. The card-face check below does the same in reverse, so the two
                    // number spaces cannot collide.
                    if (memList.Any(p => p.CardID == item.CardID || p.OutCardID == item.CardID))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，会员卡号(重复)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 会员卡号(重复) ", errRow.ToString()));
                        }
                    }
                    if (daughtermemList != null && daughtermemList.Any(p => p.DauCardID == item.CardID))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，会员卡号(重复,子卡中存在)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 会员卡号(重复,子卡中存在) ", errRow.ToString()));
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(item.PlateNumber))
                {
                    if (memList.Any(p => p.PlateNumber == item.PlateNumber))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，车牌号(重复)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 车牌号(重复) ", errRow.ToString()));
                        }
                    }
                    if (daughtermemList != null && daughtermemList.Any(p => p.PlateNumber == item.PlateNumber))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，车牌号(重复,子卡中存在)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 车牌号(重复,子卡中存在) ", errRow.ToString()));
                        }
                    }
                }
                // The identity number is checked only against main members, not against daughter
                // cards.
                if (!string.IsNullOrWhiteSpace(item.IdentityCode))
                {
                    if (memList.Any(p => p.IdentityCode == item.IdentityCode))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，身份证号(重复)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 身份证号(重复) ", errRow.ToString()));
                        }
                    }
                }
                if (!string.IsNullOrWhiteSpace(item.OutCardID))
                {
                    if (memList.Any(p => p.OutCardID == item.OutCardID || p.CardID == item.OutCardID))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，卡面号(重复)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 卡面号(重复) ", errRow.ToString()));
                        }
                    }
                    if (daughtermemList != null && daughtermemList.Any(p => p.DauCardID == item.OutCardID))
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，卡面号(重复,子卡中存在)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 卡面号(重复,子卡中存在) ", errRow.ToString()));
                        }
                    }
                }
                // The level is looked up for every row, including rows that already failed, so a
                // missing level is reported together with any duplicates.
                memberLevelDto = new MemberLevelService(_WorkContext).GetByID(item.LevelID);
                if (memberLevelDto == null || string.IsNullOrEmpty(memberLevelDto.Id))
                {
                    if (defaultLevel != null)
                    {
                        // The row's LevelID is overwritten with the default level. The mapper
                        // below then copies this default level onto the new member.
                        item.LevelID = defaultLevel.Id;
                        memberLevelDto = new MemberLevelService(_WorkContext).GetByID(item.LevelID);
                    }
                    else
                    {
                        bResult = false;
                        bErr = false;
                        if (dicErr.Keys.Any(p => p == errRow.ToString()))
                        {
                            dicErr[errRow.ToString()] = dicErr[errRow.ToString()] + "，会员等级(不存在)";
                        }
                        else
                        {
                            dicErr.Add(errRow.ToString(), string.Format("第 {0} 行 : 会员等级(不存在) ", errRow.ToString()));
                        }
                    }
                }

                // A failed row only advances errRow. Nothing is created for it.
                if (!bErr)
                {
                    errRow++;
                    continue;
                }
                else
                {
                    MemCard info = new MemCard();
                    // Fields not set explicitly below come from this mapping of the input row onto
                    // the entity.
                    info = ObjectMapperManager.DefaultInstance.GetMapper<MemCardInputDto, MemCard>().Map(item);
                    System.Threading.Thread.Sleep(1);
                    info.Id = IdWorker.Current.nextId();
                    info.IsDelete = 0;
                    info.Create(_WorkContext.User);
                    info.CreateTime = item.CreateTime;
                    info.PassDate = item.PassDate;
                    // A PassDate of -1 is derived from the level. With TimeCardQty 30, the expiry
                    // is today plus 29 days, so the current day counts as the first. With
                    // TimeCardQty 0 it becomes 0. A negative TimeCardQty leaves it at -1.
                    if (info.PassDate == -1)
                    {
                        if (memberLevelDto.TimeCardQty > 0)
                        {
                            info.PassDate = System.DateTime.Now.AddDays(memberLevelDto.TimeCardQty - 1).ToShortValue();
                        }
                        else if (memberLevelDto.TimeCardQty == 0)
                        {
                            info.PassDate = 0;
                        }
                    }
                    // An empty password falls back to the company's default member password.
                    // Either way, only the MD5 hash from SecureHelper is stored.
                    if (string.IsNullOrEmpty(item.PassWord))
                    {
                        info.PassWord = Luck.Common.Utility.SecureHelper.MD5(paraCache.MemberDefaultPwd);
                    }
                    else
                    {
                        info.PassWord = Luck.Common.Utility.SecureHelper.MD5(item.PassWord);
                    }

                    var memberAccountInfo = new MemberAccount();
                    // The account gets its own ID and is linked to the member through MemID. Money
                    // and point totals stay at their defaults unless the opening amounts below are
                    // positive.
                    memberAccountInfo.Id = IdWorker.Current.nextId();
                    memberAccountInfo.MemID = info.Id;
                    memberAccountInfo.CompID = _WorkContext.CompID;
                    // A Money of -1 takes the level's StartValue. A result of zero or less creates
                    // no top-up records.
                    if (item.Money == -1)
                    {
                        item.Money = memberLevelDto.StartValue;
                    }
                    // The opening balance is recorded as a top-up order plus a money log that
                    // share one bill code. Both RealMoney and GiveMoney carry the full amount, and
                    // the log runs from 0 to the amount.
                    if (item.Money > 0)
                    {
                        ///会员初始余额--写入充值记录
                        TopUpOrder info1 = new TopUpOrder();
                        info1.Id = IdWorker.Current.nextId();
                        info1.CompID = info.CompID;
                        info1.ShopID = info.ShopID;
                        info1.CreateTime = info.CreateTime;
                        // The bill code comes from the company connection string with the top-up
                        // bill type. The card-sale order further down instead derives its code
                        // from the order ID.
                        info1.BillCode = SingleNumGenerator.GetGenerateBillCodeByAuto(base._WorkContext.ConnectString, BillTypeEnum.CZD);
                        info1.MemID = info.Id;
                        info1.RevokeState = (byte)2;
                        info1.Remark = I18n.T("会员注册初始余额");
                        info1.RealMoney = item.Money;
                        info1.GiveMoney = item.Money;
                        // The registration source is mapped to a top-up source: 0→0, 1 or 3→3, 2
                        // or 4→4, 5→5, 6→1 and 7→2. Any other value leaves Source at its default.
                        switch (item.RegSource)
                        {
                            case 0:
                                info1.Source = 0;
                                break;
                            case 1:
                            case 3:
                                info1.Source = 3;
                                break;
                            case 2:
                            case 4:
                                info1.Source = 4;
                                break;
                            case 5:
                                info1.Source = 5;
                                break;
                            case 6:
                                info1.Source = 1;
                                break;
                            case 7:
                                info1.Source = 2;
                                break;
                            default:
                                break;
                        }
                        info1.ShopID = info.ShopID;
                        info1.TotalMoney = 0;
                        info1.Create(_WorkContext.User);
                        _TopUpOrderRepository.Create(info1);

                        ///会员初始余额--写入资金变动记录
                        MoneyLog log = new MoneyLog();
                        log.Id = IdWorker.Current.nextId();
                        log.BillCode = info1.BillCode;
                        log.MemID = info1.MemID;
                        log.ShopID = info1.ShopID;
                        log.CompID = info1.CompID;
                        log.CreateTime = info1.CreateTime;
                        log.ChangeType = (byte)7;
                        log.ChangeInfo = I18n.T("会员注册初始余额");
                        log.ChangeMoney = item.Money;
                        log.StartMoney = 0;
                        log.EndMoney = item.Money;
                        log.Create(_WorkContext.User);
                        _MoneyLogRepository.Create(log);

                        memberAccountInfo.Money = item.Money;
                        memberAccountInfo.TotalPay = item.Money;
                    }
                    // Opening points produce a point log from 0 to the given amount, and both
                    // Point and TotalPoint on the account are set to it. The log's shop is taken
                    // from the work context, not from the member.
                    if (item.Point > 0)
                    {
                        ///会员初始积分
                        PointLog info2 = new PointLog();
                        System.DateTime dateTime = System.DateTime.Now;
                        info2.Id = IdWorker.Current.nextId();
                        info2.BillCode = string.Empty;
                        info2.MemID = info.Id;
                        info2.StartPoint = 0;
                        info2.ChangePoint = item.Point;
                        info2.EndPoint = item.Point;
                        info2.PointType = 0;
                        // The localized change text embeds the card number, the name, and the
                        // before, change and after values, which are 0, Point and Point.
                        info2.ChangeInfo = string.Format(I18n.T("注册变动会员积分") + "，" + I18n.T("会员卡号") + "：{0}，" + I18n.T("姓名：") + "{1}，" + I18n.T("变动前积分：") + "{2}，" + I18n.T("变动积分：") + "{3}，" + I18n.T("变动后积分：") + "{4}", info.CardID, info.CardName, 0, item.Point, item.Point);
                        info2.CreateTime = dateTime.ToLongValue();
                        info2.CompID = _WorkContext.CompID;
                        info2.ShopID = _WorkContext.ShopID;
                        info2.CreateUid = _WorkContext.User.UID;
                        _PointLogRepository.Create(info2);

                        memberAccountInfo.Point = item.Point;
                        memberAccountInfo.TotalPoint = item.Point;
                    }
                    // The account, the member and then the in-memory list entry are written only
                    // after the opening balance and points have been applied to the account.
                    _MemberAccountRepository.Create(memberAccountInfo);
                    _MemCardRepository.Create(info);
                    memList.Add(info);

                    ///写入售卡订单
                    SellingCardOrder sellingCardOrder = new SellingCardOrder();
                    // A card-sale order and its payment exist only when the member has a positive
                    // CardMoney. The order snapshots the account's current money and points as set
                    // above.
                    if (info.CardMoney > 0)
                    {
                        sellingCardOrder = new SellingCardOrder();
                        sellingCardOrder.Id = IdWorker.Current.nextId();
                        sellingCardOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(sellingCardOrder.Id, BillTypeEnum.SKD);
                        sellingCardOrder.MemID = info.Id;
                        sellingCardOrder.CardMoney = info.CardMoney;
                        sellingCardOrder.Source = info.RegSource;
                        sellingCardOrder.ShopID = this._WorkContext.ShopID;
                        sellingCardOrder.CompID = this._WorkContext.CompID;
                        sellingCardOrder.CreateUid = info.CreateUid;
                        sellingCardOrder.CreateTime = info.CreateTime;
                        sellingCardOrder.OrderType = (byte)OrderTypeEnum.MemberRegister;
                        sellingCardOrder.CurrentMoney = memberAccountInfo.Money;
                        sellingCardOrder.CurrentPoint = memberAccountInfo.Point;
                        _SellingCardOrderRepository.Create(sellingCardOrder);

                        // The payment links to the sale order by OrderID, repeats its order type,
                        // and charges the full CardMoney under payment code "001".
                        OrderPayment orderPayment = new OrderPayment();
                        orderPayment.Id = IdWorker.Current.nextId();
                        orderPayment.OrderType = sellingCardOrder.OrderType;
                        orderPayment.OrderStatus = 0;
                        orderPayment.OrderID = sellingCardOrder.Id;
                        orderPayment.ShopID = info.ShopID;
                        orderPayment.PaymentCode = "001";
                        orderPayment.PayAmount = info.CardMoney;
                        orderPayment.PayContent = string.Empty;
                        orderPayment.MemID = info.Id;
                        orderPayment.Create(_WorkContext.User);
                        _OrderPaymentRepository.Create(orderPayment);
                    }
                    // Each custom field value is copied from the input, given a new ID and bound
                    // to the new member through ModelID.
                    if (item.CustomFields != null)
                    {
                        foreach (CustomFieldValueInputDto fieldItem in item.CustomFields)
                        {
                            CustomFieldValue fieldInfo = new CustomFieldValue();
                            fieldInfo.InjectFrom(fieldItem);
                            fieldInfo.Id = IdWorker.Current.nextId();
                            fieldInfo.ModelID = info.Id;
                            fieldInfo.CompID = _WorkContext.CompID;
                            _CustomFieldValueRepository.Create(fieldInfo);
                        }
                    }
                    errRow++;
                }
            }
            // Commit and the import log happen only when every row passed. The method returns the
            // commit result, and false without committing if any row failed.
            if (bResult)
            {
                var committed = _UnitOfWork.Commit();
                CreateLog(null, memlist, ActionsType.Insert, I18n.T("会员管理"), "批量导入", (byte)(committed ? 1 : 0));
                bResult = committed ? true : false;
            }
            return bResult;
        }
        #endregion

        #region  删除会员
        /// <summary>
        /// 删除会员
        /// </summary>
        /// <param name="Ids">多个ID[,]分割</param>
        /// <returns>成功或者失败</returns>
        public ToResultJson DeleteMemCard(string Ids)
        {
            // The result starts as success and is replaced by an early failure return, or by the
            // commit outcome below.
            ToResultJson resultJson = new ToResultJson(1, "000000");

            // IDs are separated by commas without trimming, so a space next to a comma becomes
            // part of the ID. Splitting a non-null string always yields at least one element.
            var arrId = Ids.Split(',');
            if (arrId.Length > 0)
            {
                var info = new MemCard();

                for (int i = 0; i < arrId.Length; i++)
                {
                    var Id = arrId[i];
                    // IDs that match no member are skipped without an error.
                    info = GetByID(Id);
                    if (info != null)
                    {
                        // Staff of another shop may delete only their own shop's members, while
                        // the MShopID shop may delete any member. A return here skips Commit, so
                        // members processed earlier in the same call are not committed.
                        if (info.ShopID != _WorkContext.ShopID && _WorkContext.ShopID != _WorkContext.MShopID)
                        {
                            return new ToResultJson(0, "210008", string.Format("存在非本店会员，删除失败"));
                        }
                        // A member with a positive balance stops the whole call with code 210015,
                        // again before any Commit.
                        if (_MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == Id).Money > 0)
                        {
                            return new ToResultJson(0, "210015", "会员账户有余额，不能删除！");
                        }
                        if (info != null)
                        {
                            // Every daughter card of the member is removed and updated first, then
                            // the member itself. Removal goes through Remove and Update rather
                            // than a physical delete.
                            foreach (var item in _MemberDaughterCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemId == info.Id, null, false).ToList())
                            {
                                item.Remove(_WorkContext.User);
                                _MemberDaughterCardRepository.Update(item);
                            }
                            info.Remove(_WorkContext.User);
                            _MemCardRepository.Update(info);
                            // Open order logs for the member are deleted, meaning those with
                            // status 0 and an order type other than 5.
                            if (_OrderLogRepository.Contains(p => p.IsResting != 1 && p.OrderType != 5 && p.MemID == Id && p.Status == 0 && p.CompID == _WorkContext.CompID))
                            {
                                _OrderLogRepository.Delete(p => p.IsResting == 0 && p.OrderType != 5 && p.MemID == Id && p.Status == 0 && p.CompID == _WorkContext.CompID);
                            }
                        }
                    }

                }
                // One commit covers all IDs. A failed commit changes the code to 009902.
                resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                resultJson.code = "000000";
                if (resultJson.status == 0)
                {
                    resultJson.code = "009902";
                }
                else
                {
                    try
                    {
                        // After a successful commit, and only when AuthType is 1, the IDs are sent
                        // on as a quoted list with embedded quotes doubled. For example, "12,3'4"
                        // becomes "'12','3''4'".
                        if (_WorkContext.AuthType == 1)
                        {
                            string custIds = string.Join(",", arrId.Select(id => string.Format("'{0}'", id.Replace("'", "''"))).ToArray());
                            new CompService().DeleteWxMemberElteVoInfo(_WorkContext.CompID, custIds, 1);
                        }
                    }
                    catch (Exception)
                    {
                        //不统计异常
                    }
                }
                resultJson.msg = string.Format("{0}{1}", I18n.T("会员删除"), resultJson.status == 1 ? I18n.T("成功") : I18n.T("失败"));
                // Only the member fetched last is logged. It is null when the last ID matched no
                // member.
                CreateLog(null, info, ActionsType.Delete, I18n.T("会员删除"), resultJson.msg, (byte)resultJson.status);
            }
            return resultJson;
        }
        #endregion
    }
}
