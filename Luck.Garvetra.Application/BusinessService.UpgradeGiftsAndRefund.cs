/*
 * Moves a member card's level up or down by checking the member's account totals against per-level
 * upgrade rules. It follows those rules recursively until none applies. It also hands out activity
 * gifts: coupons go through a coupon send-log service, and usage-count items are written as count
 * cards with a matching change log. Random hex strings are built for member, call and QR code
 * numbers. Refunds go to the pay utility, and the pay type code is turned into a display name for
 * the result message. Every method reads company, shop and user from the shared _WorkContext, and
 * MemberUpgrade only assigns model.LevelID without saving it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Server.Application;
using Luck.Server.DTO;
using Newtonsoft.Json;
using Luck.Common.Utility;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {

        #region 数据访问接口
        /// <summary>
        /// 优惠券数据访问接口
        /// </summary>
        /// <summary>
        /// 畅饮卡项目数据访问接口
        /// </summary>

        /// <summary>
        /// 会员充次数据访问接口
        /// </summary>

        /// <summary>
        /// 会员充次变更数据访问接口
        /// </summary>

        /// <summary>
        /// 会员等级数据访问接口
        /// </summary>

        /// <summary>
        /// 会员升降数据访问接口
        /// </summary>

        /// <summary>
        /// 商品门店设置数据访问接口
        /// </summary>
        #endregion

        #region 会员升级
        /// <summary>
        /// 会员升级
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memAccount"></param>
        /// <param name="oldLevel"></param>
        /// <param name="levelStr"></param>
        /// <param name="isUpgrade"></param>
        public void MemberUpgrade(MemCard model, MemberAccount memAccount, string oldLevel = "", string levelStr = "", bool isUpgrade = true)
        {
            // On the outermost call oldLevel is empty, so the starting level is captured here and
            // passed unchanged into every recursive call, where the loop check below compares
            // against it.
            if (string.IsNullOrEmpty(oldLevel))
            {
                oldLevel = model.LevelID;
            }
            // The rule found here describes the member's current level: lv.LevelID is that level
            // and lv.UpLevelID is the level it leads to. Without such a rule the level is left as
            // it is.
            var lv = _MemberLevelUpgradeRepository.Single(p => p.LevelID == model.LevelID, false);//根据升级ID查询升降

            if (lv == null)
            {
                return;
            }

            // The current level must still exist and not be soft-deleted (IsDelete 0), otherwise
            // no rule is applied.
            if (_MemberLevelRepository.Single(p => p.Id == lv.LevelID && p.IsDelete==0, false) == null)
            {
                return;
            }
            // With all four condition flags at 0, neither an upgrade nor the auto-downgrade branch
            // is evaluated.
            if (lv.IsPoint == 0 && lv.IsTotalBuy == 0 && lv.IsTotalPay == 0 && lv.IsTotalPoint == 0)
            {//当前会员等级未启用升级规则
                return;
            }
            // In AND mode every enabled condition must hold, and a disabled condition counts as
            // met. Example: IsPoint=1 with PointValue 100 and IsTotalBuy=1 with TotalBuyValue 500;
            // a member with Point 120 and TotalBuy 300 fails TotalBuy, so there is no upgrade and
            // only the auto-downgrade branch can apply.
            if (lv.IsConditionAnd == 1)
            {//AND
                var isPointBl = false;
                var isTotalBuyBl = false;
                var isTotalPayBl = false;
                var isTotalPointBl = false;
                if (lv.IsPoint == 1)
                {
                    if (memAccount.Point >= lv.PointValue)
                    {
                        isPointBl = true;
                    }
                }
                else
                {
                    isPointBl = true;
                }

                if (lv.IsTotalBuy == 1)
                {
                    if (memAccount.TotalBuy >= lv.TotalBuyValue)
                    {
                        isTotalBuyBl = true;
                    }
                }
                else
                {
                    isTotalBuyBl = true;
                }

                if (lv.IsTotalPay == 1)
                {
                    if (memAccount.TotalPay >= lv.TotalPayValue)
                    {
                        isTotalPayBl = true;
                    }
                }
                else
                {
                    isTotalPayBl = true;
                }

                if (lv.IsTotalPoint == 1)
                {
                    if (memAccount.TotalPoint >= lv.TotalPointValue)
                    {
                        isTotalPointBl = true;
                    }
                }
                else
                {
                    isTotalPointBl = true;
                }

                if (isPointBl && isTotalBuyBl && isTotalPayBl && isTotalPointBl)
                {
                    // An UpLevelID that is empty or "0" marks a level with nothing above it, so
                    // met conditions then leave the level unchanged.
                    if (!string.IsNullOrEmpty(lv.UpLevelID) && lv.UpLevelID != "0")
                    {
                        // isUpgrade is false only when this call came from the auto-downgrade
                        // branch. Meeting the conditions here sets the level to the UpLevelID of
                        // the current level's rule and ends the chain without recursing again.
                        if (!isUpgrade)
                        {//降级
                            var lvModel = _MemberLevelUpgradeRepository.Single(p => p.LevelID == model.LevelID, false);//根据升级ID查询升降
                            model.LevelID = lvModel.UpLevelID;
                            return;
                        }
                        else
                        {
                            // The target level must exist and not be soft-deleted, otherwise the
                            // member stays where the previous step left it.
                            if (_MemberLevelRepository.Single(p => p.Id == lv.UpLevelID && p.IsDelete == 0, false) == null)
                            {
                                return;
                            }
                            // levelStr collects every target reached so far, each followed by a
                            // comma, and is checked with a substring search. Example: start at L1
                            // with rule L1→L2 met gives "L2," and a recursive call at L2; rule
                            // L2→L3 met gives "L2,L3,". If L3's rule points back to L2, "L2" is
                            // found and differs from L1, so the level is set to L2 and the walk
                            // stops.
                            if (levelStr.IndexOf(lv.UpLevelID) > -1 && lv.UpLevelID != oldLevel)
                            {
                                model.LevelID = lv.UpLevelID;
                                return;
                            }
                            else
                            {
                                model.LevelID = lv.UpLevelID;
                                levelStr = levelStr + lv.UpLevelID + ",";
                                // Recurses on the new level so one call can climb several levels
                                // when the totals already meet the higher rules too.
                                MemberUpgrade(model, memAccount, oldLevel, levelStr, true);
                            }
                        }
                    }
                }
                else if (lv.IsAutoDown == 1)
                {//自动降级
                    // Finds the rule whose UpLevelID is the current level, which is the level one
                    // step below. Without one, or if that level is deleted, no downgrade happens.
                    var downLv = _MemberLevelUpgradeRepository.Single(p => p.UpLevelID == lv.LevelID, false);//根据升级ID查询升降
                    if (downLv == null)
                    {
                        return;
                    }
                    if (_MemberLevelRepository.Single(p => p.Id == downLv.LevelID && p.IsDelete == 0, false) == null)
                    {
                        return;
                    }
                    model.LevelID = downLv.LevelID;
                    // The downgrade recursion passes isUpgrade false, so the lower level is tested
                    // again. It can keep stepping down while the conditions keep failing and
                    // IsAutoDown stays 1.
                    MemberUpgrade(model, memAccount, oldLevel, levelStr, false);
                }
            }
            else
            {//OR
                // In OR mode the flags start true and are cleared only for enabled conditions that
                // fail. Conditions are checked in the order Point, TotalBuy, TotalPay, TotalPoint,
                // and the first met one with a usable UpLevelID moves the level and returns. A met
                // condition whose UpLevelID is empty or "0" falls through to the next check.
                var isPointBl = true;
                var isTotalBuyBl = true;
                var isTotalPayBl = true;
                var isTotalPointBl = true;

                if (lv.IsPoint == 1)
                {
                    if (memAccount.Point >= lv.PointValue)
                    {
                        if (!string.IsNullOrEmpty(lv.UpLevelID) && lv.UpLevelID != "0")
                        {
                            if (!isUpgrade)
                            {//降级
                                var lvModel = _MemberLevelUpgradeRepository.Single(p => p.LevelID == model.LevelID, false);//根据升级ID查询升降
                                model.LevelID = lvModel.UpLevelID;
                                return;
                            }
                            else
                            {
                                if (_MemberLevelRepository.Single(p => p.Id == lv.UpLevelID && p.IsDelete == 0, false) == null)
                                {
                                    return;
                                }
                                if (levelStr.IndexOf(lv.UpLevelID) > -1 && lv.UpLevelID != oldLevel)
                                {
                                    model.LevelID = lv.UpLevelID;
                                    return;
                                }
                                else
                                {
                                    model.LevelID = lv.UpLevelID;
                                    levelStr = levelStr + lv.UpLevelID + ",";
                                    MemberUpgrade(model, memAccount, oldLevel, levelStr, true);
                                    return;
                                }
                            }

                        }
                    }
                    else
                    {
                        isPointBl = false;
                    }
                }

                if (lv.IsTotalBuy == 1)
                {
                    if (memAccount.TotalBuy >= lv.TotalBuyValue)
                    {
                        if (!string.IsNullOrEmpty(lv.UpLevelID) && lv.UpLevelID != "0")
                        {
                            if (!isUpgrade)
                            {//降级
                                var lvModel = _MemberLevelUpgradeRepository.Single(p => p.LevelID == model.LevelID, false);//根据升级ID查询升降
                                model.LevelID = lvModel.UpLevelID;
                                return;
                            }
                            else
                            {
                                if (_MemberLevelRepository.Single(p => p.Id == lv.UpLevelID && p.IsDelete == 0, false) == null)
                                {
                                    return;
                                }
                                if (levelStr.IndexOf(lv.UpLevelID) > -1 && lv.UpLevelID != oldLevel)
                                {
                                    model.LevelID = lv.UpLevelID;
                                    return;
                                }
                                else
                                {
                                    model.LevelID = lv.UpLevelID;
                                    levelStr = levelStr + lv.UpLevelID + ",";
                                    MemberUpgrade(model, memAccount, oldLevel, levelStr, true);
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        isTotalBuyBl = false;
                    }
                }

                if (lv.IsTotalPay == 1)
                {
                    if (memAccount.TotalPay >= lv.TotalPayValue)
                    {
                        if (!string.IsNullOrEmpty(lv.UpLevelID) && lv.UpLevelID != "0")
                        {
                            if (!isUpgrade)
                            {//降级
                                var lvModel = _MemberLevelUpgradeRepository.Single(p => p.LevelID == model.LevelID, false);//根据升级ID查询升降
                                model.LevelID = lvModel.UpLevelID;
                                return;
                            }
                            else
                            {
                                if (_MemberLevelRepository.Single(p => p.Id == lv.UpLevelID && p.IsDelete == 0, false) == null)
                                {
                                    return;
                                }
                                if (levelStr.IndexOf(lv.UpLevelID) > -1 && lv.UpLevelID != oldLevel)
                                {
                                    model.LevelID = lv.UpLevelID;
                                    return;
                                }
                                else
                                {
                                    model.LevelID = lv.UpLevelID;
                                    levelStr = levelStr + lv.UpLevelID + ",";
                                    MemberUpgrade(model, memAccount, oldLevel, levelStr, true);
                                    return;
                                }
                            }

                        }
                    }
                    else
                    {
                        isTotalPayBl = false;
                    }
                }

                if (lv.IsTotalPoint == 1)
                {
                    if (memAccount.TotalPoint >= lv.TotalPointValue)
                    {
                        if (!string.IsNullOrEmpty(lv.UpLevelID) && lv.UpLevelID != "0")
                        {
                            if (!isUpgrade)
                            {//降级
                                var lvModel = _MemberLevelUpgradeRepository.Single(p => p.LevelID == model.LevelID, false);//根据升级ID查询升降
                                model.LevelID = lvModel.UpLevelID;
                                return;
                            }
                            else
                            {

                                if (_MemberLevelRepository.Single(p => p.Id == lv.UpLevelID && p.IsDelete == 0, false) == null)
                                {
                                    return;
                                }
                                if (levelStr.IndexOf(lv.UpLevelID) > -1 && lv.UpLevelID != oldLevel)
                                {
                                    model.LevelID = lv.UpLevelID;
                                    return;
                                }
                                else
                                {
                                    model.LevelID = lv.UpLevelID;
                                    levelStr = levelStr + lv.UpLevelID + ",";
                                    MemberUpgrade(model, memAccount, oldLevel, levelStr, true);
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        isTotalPointBl = false;
                    }
                }

                // Reached only when no met condition changed the level. Any single enabled
                // condition that failed is enough to trigger auto-downgrade, even if another
                // enabled condition was met but had no level above it.
                if (!isPointBl || !isTotalBuyBl || !isTotalPayBl || !isTotalPointBl)
                {
                    if (lv.IsAutoDown == 1)
                    {//自动降级
                        var downLv = _MemberLevelUpgradeRepository.Single(p => p.UpLevelID == lv.LevelID, false);//根据升级ID查询升降
                        if (downLv == null)
                        {
                            return;
                        }
                        if (_MemberLevelRepository.Single(p => p.Id == downLv.LevelID && p.IsDelete == 0, false) == null)
                        {
                            return;
                        }
                        model.LevelID = downLv.LevelID;
                        MemberUpgrade(model, memAccount, oldLevel, levelStr, false);
                    }
                }
            }
        }
        #endregion

        #region 赠送优惠卷
        /// <summary>
        /// 赠送优惠卷
        /// </summary>
        /// <param name="actInfo"></param>
        /// <param name="memInfo"></param>
        /// <param name="activityLog"></param>
        /// <param name="dicConpon"></param>
        /// <param name="wx"></param>
        public void GiveConpon(Activity actInfo, MemCard memInfo, ActivityLog activityLog, ref List<object> dicConpon, ref List<object> wx)
        {
            // One timestamp is used both for the validity check and as the send time handed to the
            // send service.
            var today = DateTime.Now;
            List<MemCard> lstMem = new List<MemCard>();
            // The send service takes a list of members, so the single member is wrapped in a
            // one-item list.
            lstMem.Add(memInfo);

            // actInfo.GiveConpon holds a JSON array of entries with a coupon Id and a Qty, and
            // each entry is handled on its own.
            foreach (var conpon in JsonConvert.DeserializeObject<List<ActivityGiveConponDto>>(actInfo.GiveConpon))
            {
                // Only coupons of the current company that are not deleted are sent; unknown Ids
                // are skipped silently.
                var conponInfo = _ConponInfoRepository.Single(p => p.Id == conpon.Id && p.CompID == _WorkContext.CompID && p.IsDelete == 0, false);
                if (conponInfo != null)
                {
                    // Coupons with ValidType 2 are sent only while ValidEndTime is on or after
                    // today's short date value; coupons of any other ValidType are always
                    // sendable.
                    if (conponInfo.ValidType != 2 || conponInfo.ValidEndTime >= today.ToShortValue())
                    {//可发放
                        string strErrMsg = "";
                        string AwardsType = "";
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        ConponSendLogService conponSendLogService = new ConponSendLogService(_WorkContext);
                        // Sends Qty coupons to the member against the activity log Id. wx is
                        // passed by reference so the service can add its entries for the caller.
                        // AwardsType and dic are filled but not used afterward.
                        conponSendLogService.CommonSendConpon(conponInfo, conpon.Qty, lstMem, activityLog.Id, today, 2, ref AwardsType, ref dic, ref wx, ref strErrMsg);
                        // Only a send that left strErrMsg blank is added to dicConpon as an object
                        // holding ConponID and Qty as a string. A failed send is left out and
                        // raises nothing.
                        if (string.IsNullOrWhiteSpace(strErrMsg))
                        {
                            dynamic dyInfo = new ExpandoObject();
                            dyInfo.ConponID = conponInfo.Id;
                            dyInfo.Qty = conpon.Qty.ToString();
                            dicConpon.Add(dyInfo);
                        }
                    }
                }
            }
        }
        #endregion

        #region 生成会员编码
        /// <summary>
        /// 生成会员编码
        /// </summary>
        /// <returns></returns>
        public string GetVolumeCode()
        {
            // Builds 8 characters drawn from a 16-symbol hex alphabet, which gives 16^8 =
            // 4,294,967,296 possible codes. The seed is the low 32 bits of the current ticks,
            // taken through an unchecked cast.
            string pwd = "0123456789ABCDEF";
            string _result = "";
            Random ran = new Random(unchecked((int)DateTime.Now.Ticks));
            for (int i = 0; i < 8; i++)
            {
                _result += pwd[ran.Next(pwd.Length)];
            }
            return _result;
        }
        #endregion

        #region 生成获取订餐呼叫号
        /// <summary>
        /// 生成获取订餐呼叫号
        /// </summary>
        /// <returns></returns>
        public string GetRestaurantCallNo()
        {
            // Same scheme as the member code but 6 characters long, so there are 16^6 = 16,777,216
            // possible call numbers.
            string pwd = "0123456789ABCDEF";
            string _result = "";
            Random ran = new Random(unchecked((int)DateTime.Now.Ticks));
            for (int i = 0; i < 6; i++)
            {
                _result += pwd[ran.Next(pwd.Length)];
            }
            return _result;
        }
        #endregion

        #region 生成获取订餐二维码号
        /// <summary>
        /// 生成获取订餐二维码号
        /// </summary>
        /// <returns></returns>
        public string GetRestaurantQRCodeNumber()
        {
            // Same 8-character hex scheme as the member code.
            string pwd = "0123456789ABCDEF";
            string _result = "";
            Random ran = new Random(unchecked((int)DateTime.Now.Ticks));
            for (int i = 0; i < 8; i++)
            {
                _result += pwd[ran.Next(pwd.Length)];
            }
            return _result;
        }
        #endregion

        #region 赠送畅饮卡项目
        /// <summary>
        /// 赠送畅饮卡项目
        /// </summary>
        /// <param name="actInfo"></param>
        /// <param name="MemId"></param>
        /// <param name="billcode"></param>
        public void GiveCountCombo(Activity actInfo,string MemId,string billcode)
        {
            // This timestamp later overwrites the change log's CreateTime, so every log written in
            // one call shares it.
            var today = DateTime.Now;

            // actInfo.GiveCountCombo is a JSON array of entries with an item Id and a Qty. Each
            // valid entry produces one count card.
            foreach (var countcombo in JsonConvert.DeserializeObject<List<ActivityGiveCountComboDto>>(actInfo.GiveCountCombo))
            {
                var countcomboInfo = _GoodsCountComboInfoRepository.Single(p => p.Id == countcombo.Id && p.CompID == _WorkContext.CompID && p.IsDelete == 0, false);
                if (countcomboInfo != null)
                {
                    // A positive special price wins over the list price, first at company level
                    // and then at shop level. Example: Price 30 and Specials 25 give 25. If
                    // SellingPriceType is 1 and the shop row has Specials 0 and Price 28, the
                    // final price is 28.
                    var goodsPrice = 0.0M;
                    if (countcomboInfo.Specials > 0)
                    {
                        goodsPrice = countcomboInfo.Specials;
                    }
                    else
                    {
                        goodsPrice = countcomboInfo.Price;
                    }

                    if (countcomboInfo.SellingPriceType == 1)
                    {
                        // A shop override is looked up only for the current shop. With no matching
                        // row, the company-level price chosen above is kept.
                        var shopSettingGoods = _GoodsShopSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.GoodsID == countcomboInfo.Id, true);
                        if (shopSettingGoods != null)
                        {
                            if (shopSettingGoods.Specials > 0)
                            {
                                goodsPrice = shopSettingGoods.Specials;
                            }
                            else
                            {
                                goodsPrice = shopSettingGoods.Price;
                            }
                        }
                    }

                    //1.会员充次数据
                    var memberCountCardModel = new MemberCountCard
                    {
                        BillCode = billcode,
                        CompID = _WorkContext.CompID,
                        GoodsCode = countcomboInfo.GoodsCode,
                        GoodsID = countcomboInfo.Id,
                        GoodsName = countcomboInfo.GoodsName,
                        Id = IdWorker.Current.nextId(false,0),
                        ItemPrice = goodsPrice,
                        MemID = MemId,
                        Number = countcombo.Qty,
                        ShopID = _WorkContext.ShopID,
                        TotalMoney = goodsPrice * countcombo.Qty,
                        TotalNum = countcombo.Qty,
                        IsLimit = 1
                    };
                    // TotalMoney is the unit price times Qty, for example 28 × 3 = 84. Create is
                    // called on the model with the current user before the repository insert.
                    memberCountCardModel.Create(_WorkContext.User);
                    _MemberCountCardRepository.Create(memberCountCardModel);

                    //2.记录充次变动记录
                    if (memberCountCardModel.IsLimit == 1)
                    {
                        // The change log records the quantity as moving from 0 to Number, with
                        // ChangeType 6 and the card's Id as CountID. IsLimit is set to 1 just
                        // above, so this log is always written.
                        var memberCountChangeLogModel = new MemberCountChangeLog
                        {
                            Id =IdWorker.Current.nextId(false,0),
                            BillCode = billcode,
                            ChangeCount = memberCountCardModel.Number,
                            ChangeInfo = "会员充值有礼赠送充次项目入库".T(),
                            ChangeType = 6,
                            CompID = memberCountCardModel.CompID,
                            CountID = memberCountCardModel.Id,
                            StartCount=0,
                            EndCount = memberCountCardModel.Number,
                            GoodsID = memberCountCardModel.GoodsID,
                            MemID = memberCountCardModel.MemID,
                            ShopID = memberCountCardModel.ShopID
                        };
                        memberCountChangeLogModel.Create(_WorkContext.User);
                        // CreateTime is set after Create so that the log carries the loop's shared
                        // timestamp.
                        memberCountChangeLogModel.CreateTime = today.ToLongValue();
                        _MemberCountChangeLogRepository.Create(memberCountChangeLogModel);
                    }
                }
            }
        }
        #endregion

        #region 退款流程
        /// <summary>
        /// Checks the company payment config, then sends a refund request for the original trade
        /// flowNo. It returns status 1 and code "000000" on success, and status 0 with a code
        /// otherwise. The amount string is divided by 100 for the message, so "1250" shows as 12.5
        /// before RemoveZero.
        /// </summary>
        public ToResultJson Refund(CompPaymentDto compPayConfig, string flowNo, string ammount, string payType, long payTime)
        {
            // Each required setting is checked in turn and returns its own code, so only the first
            // missing one is reported.
            if (compPayConfig.IsEnableQuickPayment != 1)//支持扫码支付
            {
                return new ToResultJson(0, "300011");
            }
            if (string.IsNullOrEmpty(compPayConfig.MerchantCode))
            {
                return new ToResultJson(0, "300012");
            }
            if (string.IsNullOrEmpty(compPayConfig.SignKey))
            {
                return new ToResultJson(0, "300013");
            }
            if (string.IsNullOrEmpty(compPayConfig.TerminalID))
            {
                return new ToResultJson(0, "300014");
            }
            if (string.IsNullOrEmpty(compPayConfig.PayChannelType))
            {
                return new ToResultJson(0, "300015");
            }
            ToResultJson ret = new ToResultJson();
            try
            {
                // The refund is sent only for payments less than 90 days old, counted from payTime
                // converted by ToDateTimeByLong. Older ones get code 300016 without any gateway
                // call.
                if ((DateTime.Now.Subtract(payTime.ToDateTimeByLong())).TotalDays < 90)
                {
                    Luck.Common.Pay.LuckRefund refund = new LuckRefund();
                    refund.pay_type = payType;
                    refund.channel_type = compPayConfig.PayChannelType;//收钱啦，私有化定义字段
                    refund.merchant_no = compPayConfig.MerchantCode;//收钱啦，不需要非0补齐
                    refund.terminal_id = compPayConfig.TerminalID;//收钱啦，不需要非0补齐
                    // The trace is "RF" followed by the local time down to four fractional-second
                    // digits, 20 characters in all.
                    refund.terminal_trace = string.Format("RF{0}", DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                    refund.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
                    refund.key = compPayConfig.SignKey;
                    refund.refund_fee = ammount;
                    refund.out_trade_no = flowNo;
                    // orgNo stays empty unless the context has an agent account and the lookup for
                    // that account and channel returns a non-blank OrgNo.
                    refund.orgNo = string.Empty;

                    if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
                    {
                        var agentOrgNo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, refund.channel_type);
                        if (agentOrgNo != null && !string.IsNullOrWhiteSpace(agentOrgNo.OrgNo))
                        {
                            refund.orgNo = agentOrgNo.OrgNo;
                        }
                    }


                    // Only a result_code of "01" counts as success. Any other code gives 300016,
                    // with the gateway's return_msg in the message.
                    var resultit = Luck.Common.Pay.LuckPayUtility.Refund(refund);
                    if (resultit.result_code == "01")
                    {
                        ret.status = 1;
                        ret.code = "000000";
                        ret.data = resultit;
                        ret.msg = string.Format("金额 {0}元已进入退款流程，请会员注意查收{1}的退款信息", (decimal.Parse(ammount) / 100).RemoveZero(), GetPayType(payType));
                    }
                    else
                    {
                        ret.status = 0;
                        ret.code = "300016";
                        ret.msg = string.Format("退款失败,原因：{0},请使用其他支付方式退款", resultit.return_msg);
                    }
                }
                else
                {
                    ret.status = 0;
                    ret.code = "300016";
                    ret.msg = "退款失败,请使用其他支付方式退款";
                }

            }
            catch (Exception ex)
            {
                // Any exception raised in the try block, including one from the gateway call or
                // from parsing the amount, is returned as code 300016 with the exception message
                // instead of being thrown.
                ret.status = 0;
                ret.code = "300016";
                ret.msg = string.Format("退款失败,原因：{0},请使用其他支付方式退款", ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Searches every payment type (AllPaymentList called with true) for the first one whose
        /// PaymentCode matches. It returns an empty string when none matches, and the refund
        /// message then ends without a payment name.
        /// </summary>
        public string GetPayType(string payType)
        {
            CustomPaymentTypeService paymentService = new CustomPaymentTypeService(_WorkContext);
            var typeInfo = paymentService.AllPaymentList(true).FirstOrDefault(p=>p.PaymentCode==payType);
            if (typeInfo != null)
            {
                return typeInfo.PaymentName;
            }
            return string.Empty;
        }

        public void RefundOrder(ToResultJson orderRes, List<OrderPaymentDto> Payments)
        {
        }
        #endregion
    }
}
