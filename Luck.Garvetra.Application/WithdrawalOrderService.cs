/*
 * Handles two operations on a member's stored balance: withdrawing cash from it, and moving
 * balance from one member to another. Each operation checks the member or members, the optional
 * security password and the amounts. It then writes account updates, withdrawal and balance-change
 * rows and money logs through repositories bound to _UnitOfWork.Context, and calls
 * _UnitOfWork.Commit once. After a successful commit it returns either a short notify payload, for
 * callers sending APIVersionNumber above 0, or receipt data built by the matching ticket method
 * from the shop print template. After the commit has run, the result message and status go to the
 * operation log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Relies on _WorkContext, _UnitOfWork and CreateLog, which it inherits from ServiceBase; the
    /// work context supplies the CompID, ShopID, user UID and AgentTag stamped onto every row and
    /// checked on the ticket.
    /// </summary>
    public class WithdrawalOrderService : ServiceBase
    {
        /// <summary>
        /// All five repositories are created over the same _UnitOfWork.Context and ReadContext, so
        /// the writes one method makes through different repositories belong to the unit of work
        /// that its single Commit call saves.
        /// </summary>
        private readonly IWithdrawalOrderRepository _WithdrawalOrderRepository;
        private readonly IMoneyLogRepository _MoneyLogRepository;
        private readonly IMemberAccountRepository _MemberAccountRepository;
        private readonly IMemCardRepository _MemCardRepository;
        private readonly IMemberBalanceChangesrecordRepository _MemberBalanceChangesrecordRepository;
        /// <summary>
        /// Builds every repository from the unit of work of the context passed in, so a service
        /// instance is tied to that context's company, shop and user.
        /// </summary>
        public WithdrawalOrderService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _WithdrawalOrderRepository = new WithdrawalOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberBalanceChangesrecordRepository = new MemberBalanceChangesrecordRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 会员余额提现
        /// </summary>
        public ToResultJson MemberMoneyWithdrawal(WithdrawalOrderInputDto model)
        {
            var respModel = new ToResultJson();

            //获取会员信息
            var member = new MemCardService(_WorkContext).GetByID(model.MemID);
            // Looks up the member by model.MemID; if none is found, returns status 0 with code
            // 210010 before any account or order is touched.
            if (member == null)
            {
                return new ToResultJson(0, "210010", "会员信息不存在".T());
            }
            //是否开启密码验证
            if (new SysArgumentService(_WorkContext).GetCacheByCompID().IsEnableSecurityPwd == 1 && member.PassWord != SecureHelper.MD5(model.MemPassword))
            {
                // Reached only when the company setting IsEnableSecurityPwd is 1 and the MD5 of
                // the supplied password differs from the stored PassWord; with the setting at any
                // other value, the password is not compared at all.
                return new ToResultJson(0, "210009", "会员密码输入错误".T());
            }
            // Only negative amounts are refused, so zero passes. WithdrawQuota (the cash paid out)
            // and DeductQuota (the balance taken) are stored as supplied; this method does not
            // derive either from the other or from WithdrawPrecent.
            if (model.DeductQuota < 0 || model.WithdrawQuota < 0)
            {
                return new ToResultJson(0, "009902", "提现金额不能小于0".T());
            }
            // The member's account row supplies Money, the balance that is checked and then
            // reduced.
            var mTurnover = new MemberAccountService(_WorkContext).GetByMemID(member.Id);
            // A balance equal to the deduction is enough: with a balance of 100, a DeductQuota of
            // 100 passes and leaves 0, while 100.01 returns code 210013.
            if (mTurnover.Money < model.DeductQuota)
            {
                return new ToResultJson(0, "210013", "会员余额不足".T());
            }
            // Keeps the balance from before the deduction so the money log can record StartMoney
            // next to the reduced EndMoney.
            var accountMoney = mTurnover.Money;
            //会员账户扣款
            mTurnover.Money = mTurnover.Money - model.DeductQuota;
            // Writes the reduced balance through the shared context; the row is saved together
            // with the order and logs by the Commit further down.
            _MemberAccountRepository.Update(mTurnover);
            //保存提现订单信息
            var entity = new WithdrawalOrder
            {
                Id = IdWorker.Current.nextId(),
                OrderType = 1,
                BillCode = "TX" + DateTime.Now.ToLongValue().ToString(),
                MemID = member.Id,
                WithdrawQuota = model.WithdrawQuota,
                WithdrawPrecent = model.WithdrawPrecent,
                DeductQuota = model.DeductQuota,
                ShopID = _WorkContext.ShopID,
                CreateUid = _WorkContext.User.UID,
                CreateTime = DateTime.Now.ToLongValue(),
                CompID = _WorkContext.CompID
            };
            // BillCode is "TX" followed by the current time as a long. The same BillCode is copied
            // onto every balance-change record and the money log below, which ties those rows to
            // this order.
            _WithdrawalOrderRepository.Create(entity);
            //会员余额变动记录
            var memRecordList = _MemberBalanceChangesrecordRepository.Get(p => p.MemId == member.Id && p.Money > 0 && p.AccountType == 0 && p.CompID == _WorkContext.CompID);
            // cutBalance is the part of DeductQuota still to be charged against the member's
            // positive AccountType 0 records, which are taken in the order Get returns them. For
            // each record it uses, the loop writes a new negative record with the same PayShop,
            // VestInShop and AccountType; the source records are not changed.
            decimal cutBalance = model.DeductQuota;
            // Example with DeductQuota 150 and records of 100 and 80: the first gives d_balance
            // -50, so -100 is written and 50 carries over. The second gives 30, so -50 is written
            // and the loop stops. If the records run out first, the loop simply ends after the
            // last one.
            foreach (var memRecord in memRecordList)
            {
                // A negative d_balance means this record cannot cover what remains; zero means it
                // covers it exactly; a positive value means it covers it with some left over.
                decimal d_balance = memRecord.Money - cutBalance;
                if (d_balance < 0)
                {
                    // The record is used up: its whole Money is written as a negative change, and
                    // the rest is carried to the next record.
                    cutBalance = cutBalance - memRecord.Money;
                    var memChangeRecord = new MemberBalanceChangesRecord
                    {
                        Id = IdWorker.Current.nextId(),
                        MemId = member.Id,
                        PayShop = memRecord.PayShop,
                        VestInShop = memRecord.VestInShop,
                        Money = Math.Abs(memRecord.Money) * -1,
                        AccountType = memRecord.AccountType,
                        CreateTime = DateTime.Now.ToLongValue(),
                        BillCode = entity.BillCode,
                        CompID = _WorkContext.CompID,
                    };
                    _MemberBalanceChangesrecordRepository.Create(memChangeRecord);
                }
                else if (d_balance == 0)
                {
                    // An exact match, such as a record of 50 against a remaining 50, uses the
                    // whole record and ends the allocation.
                    var memChangeRecord = new MemberBalanceChangesRecord
                    {
                        Id = IdWorker.Current.nextId(),
                        MemId = member.Id,
                        PayShop = memRecord.PayShop,
                        VestInShop = memRecord.VestInShop,
                        Money = Math.Abs(memRecord.Money) * -1,
                        AccountType = memRecord.AccountType,
                        CreateTime = DateTime.Now.ToLongValue(),
                        BillCode = entity.BillCode,
                        CompID = _WorkContext.CompID,
                    };
                    _MemberBalanceChangesrecordRepository.Create(memChangeRecord);
                    break;
                }
                else
                {
                    // The record covers more than remains, so only the remaining cutBalance is
                    // written as negative. With a DeductQuota of 0 this branch runs on the first
                    // record and writes a change of 0.
                    var memChangeRecord = new MemberBalanceChangesRecord
                    {
                        Id = IdWorker.Current.nextId(),
                        MemId = member.Id,
                        PayShop = memRecord.PayShop,
                        VestInShop = memRecord.VestInShop,
                        Money = Math.Abs(cutBalance) * -1,
                        AccountType = memRecord.AccountType,
                        CreateTime = DateTime.Now.ToLongValue(),
                        BillCode = entity.BillCode,
                        CompID = _WorkContext.CompID,
                    };
                    _MemberBalanceChangesrecordRepository.Create(memChangeRecord);
                    break;
                }
            }
            // Records the withdrawal as a cash movement on the account. A balance of 300 with a
            // DeductQuota of 120 gives StartMoney 300, ChangeMoney -120 and EndMoney 180.
            // CreateTime is taken from the order so both carry the same time.
            var moneylog = new MoneyLog()
            {
                Id = IdWorker.Current.nextId(),
                BillCode = entity.BillCode,
                MemID = entity.MemID,
                StartMoney = accountMoney,
                ChangeMoney = entity.DeductQuota * -1,
                EndMoney = mTurnover.Money,
                ChangeType = (byte)MoneyLogType.Cash,
                ChangeInfo = "会员提现余额变动".T(),
                CreateUid = _WorkContext.User.UID,
                CreateTime = entity.CreateTime,
                CompID = _WorkContext.CompID,
                ShopID = _WorkContext.ShopID
            };
            // This is the last row added before the single Commit below.
            _MoneyLogRepository.Create(moneylog);
            //保存数据
            respModel.status = _UnitOfWork.Commit() ? 1 : 0;
            // Status is 1 only when Commit returns true; the code and message below depend on it.
            if (respModel.status == 1)
            {
                // 000000 is the success code this service returns.
                respModel.code = "000000";
                // The message names the member's card and both amounts, and it is also the text
                // passed to the operation log.
                respModel.msg = $"会员：[{member.CardID}]{member.CardName}提取现金{model.WithdrawQuota}扣除余额{model.DeductQuota}成功";
                // Callers that send an APIVersionNumber get only the order Id (under the BillCode
                // key) and a notify code; the rest get the full receipt data.
                if (model.APIVersionNumber > 0)
                {
                    respModel.data = new { BillCode = entity.Id, msgnotify = (int)SyncBlinkMessage.MemberWithdrawal };
                }
                else
                {
                    // mTurnover already holds the reduced balance, so the receipt's balance field
                    // shows the amount left after the withdrawal.
                    respModel.data = this.CreateWithdrawalTicketMsg(entity, member, mTurnover);
                }
            }
            else
            {
                // Failure keeps status 0 and returns no data.
                respModel.code = "009902";
                respModel.msg = "会员余额提现失败";
            }
            //操作日志
            CreateLog(null, null, ActionsType.Get, "会员余额提现".T(), respModel.msg, (byte)respModel.status);
            // Validation failures return earlier without writing an operation log; only calls that
            // reach Commit are logged.
            return respModel;
        }

        /// <summary>
        /// 组装会员提现小票打印内容
        /// </summary>
        public object CreateWithdrawalTicketMsg(WithdrawalOrder womodel, MemCard member, MemberAccount memAcc)
        {
            // The operator is found through the order's CreateUid and the shop through its ShopID.
            // The bottom section checks both for null before reading them.
            var master = new MasterService(_WorkContext).GetByID(womodel.CreateUid);
            var shopInfo = new ShopInfoService(_WorkContext).GetByID(womodel.ShopID);
            // data ends up with two members, template (only the enabled template parts, filled in)
            // and order (the withdrawal amounts).
            dynamic data = new ExpandoObject();
            dynamic template = new ExpandoObject();
            //获取打印模板
            var outputDto = new ShopPrintTemplateService(_WorkContext).GetByShopID(womodel.ShopID);
            // TicketTemplate holds the logo, header, top, bottom, footer and qrcode parts, each
            // switched on by enable == 1.
            var ticketTemp = outputDto.TicketTemplate;
            // The logo is copied only when enabled; otherwise template has no logo member.
            if (ticketTemp.logo.enable == 1)
            {
                template.logo = ticketTemp.logo;
            }
            #region 头部信息
            // Where/ToList keeps references to the template's own TicketField objects, so setting
            // value and size below changes those objects, not copies.
            List<TicketField> header_list = ticketTemp.header.Where(p => p.enable == 1).ToList();
            foreach (var item in header_list)
            {
                switch (item.key)
                {
                    case "ShopName":
                        item.value = shopInfo.ShopName;
                        break;
                    case "TicketType":
                        item.value = "余额提现";
                        break;
                    default:
                        break;
                }
                // A font size of 8 is raised to 9, and every other size stays as it is (10 stays
                // 10); the same rule is repeated for each section and the footer.
                item.size = item.size == 8 ? 9 : item.size;
            }
            template.header = header_list;
            #endregion
            #region 顶部信息
            // Top fields are filled from the order, the member card and the account; keys the
            // switch does not handle keep their template value.
            List<TicketField> top_list = ticketTemp.top.Where(p => p.enable == 1).ToList();
            foreach (var item in top_list)
            {
                switch (item.key)
                {
                    case "BillCode":
                        item.value = womodel.BillCode;
                        break;
                    case "CardID":
                        item.value = member.CardID;
                        break;
                    case "OutCardID":
                        item.value = member.OutCardID;
                        break;
                    case "CardName":
                        item.value = member.CardName;
                        // When the template's IsPrivite is 1, only the first character of the name
                        // is printed, followed by "**".
                        if (outputDto.IsPrivite == 1 && !string.IsNullOrEmpty(member.CardName))
                        {
                            item.value = member.CardName.Substring(0, 1) + "**";
                        }
                        break;
                    case "LevelName":
                        item.value = string.Empty;
                        // Looks up the member's level. A DiscountPercent above 0 and other than 1
                        // is appended after multiplying by ten, so 0.85 becomes 8.50, formatted by
                        // RemoveZero, followed by the discount marker. A missing level leaves the
                        // field empty.
                        var memLevel = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        if (memLevel != null)
                        {
                            item.value = memLevel.LevelName;
                            if (memLevel.DiscountPercent != 1 && memLevel.DiscountPercent > 0)
                            {
                                item.value += "(" + (memLevel.DiscountPercent * 10).RemoveZero() + "折)";
                            }
                        }
                        break;
                    case "Mobile":
                        item.value = member.Mobile;
                        // With IsPrivite set, a number under 11 characters keeps only its first
                        // character plus "****"; a longer one keeps characters 0–2 and 7–10, so an
                        // 11-digit number shows its first three and last four digits.
                        if (outputDto.IsPrivite == 1 && !string.IsNullOrEmpty(member.Mobile))
                        {
                            if (member.Mobile.Length < 11)
                            {
                                item.value = member.Mobile.Substring(0, 1) + "****";
                            }
                            else
                            {
                                item.value = member.Mobile.Substring(0, 3) + "****" + member.Mobile.Substring(7, 4);
                            }
                        }
                        break;
                    case "Money":
                        // Shows the balance as it stands after this operation, because the caller
                        // passes the account it already updated.
                        item.value = memAcc.Money.RemoveZero();//余额
                        break;
                    case "Point":
                        item.value = memAcc.Point.RemoveZero();//积分
                        break;
                    case "PlateNumber":
                        item.value = member.PlateNumber;
                        break;
                    default:
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            template.top = top_list;
            #endregion
            #region 底部信息
            List<TicketField> bottom_list = ticketTemp.bottom.Where(p => p.enable == 1).ToList();
            foreach (var item in bottom_list)
            {
                switch (item.key)
                {
                    case "CreateTime":
                        // CreateTime is stored as a long, so it is turned into a string and
                        // converted with ToDate for printing.
                        item.value = womodel.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        // A missing shop prints an empty field instead of failing.
                        item.value = shopInfo == null ? string.Empty : shopInfo.LinkMobile;
                        break;
                    case "UserName":
                        item.value = master == null ? string.Empty : master.UserName;
                        break;
                    case "Address":
                        item.value = shopInfo == null ? string.Empty : shopInfo.Address;
                        break;
                    case "Remark":
                        // A Remark entry skips the size rule, because continue goes straight to
                        // the next item, so it keeps its template value and size.
                        continue;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            template.bottom = bottom_list;
            #endregion
            #region 页脚
            // The footer is copied and resized only when enabled; it is set through dynamic, so
            // the size rule is applied to the template's own footer object.
            if (ticketTemp.footer.enable == 1)
            {
                template.footer = ticketTemp.footer;
                template.footer.size = template.footer.size == 8 ? 9 : template.footer.size;
            }
            #endregion
            //二维码
            if (ticketTemp.qrcode.enable == 1)
            {
                // The QR code part is passed through unchanged when enabled.
                template.qrcode = ticketTemp.qrcode;
            }
            //技术支持
            if (_WorkContext.AgentTag == "welrelix")
            {
                // The support line is added only when the context's AgentTag equals one particular
                // value; for any other tag, template has no support member.
                template.support = new TicketField { value = "技术支持：示例收银系统", enable = 1 };
            }
            #region 模版数据
            // Attaches the assembled template parts; the printing side reads data.template and
            // data.order.
            data.template = template;
            //组织订单参数
            var order = new
            {
                billCode = womodel.BillCode,
                deductQuota = womodel.DeductQuota.RemoveZeroNum(),
                withdrawPrecent = womodel.WithdrawPrecent.RemoveZeroNum(),
                withdrawQuota = womodel.WithdrawQuota.RemoveZeroNum()
            };
            // The withdrawal amounts and percentage are passed through RemoveZeroNum before being
            // sent with the BillCode.
            data.order = order;

            // Returns the ExpandoObject with exactly the members set above; sections that were not
            // enabled are absent, not null.
            return data;
            #endregion
        }

        /// <summary>
        /// 会员积分提现
        /// </summary>
        public void MemberPointWithdrawal()
        {

        }

        /// <summary>
        /// 会员余额转账
        /// </summary>
        public ToResultJson MoneyTransfer(MoneyTransferInputDto model)
        {
            // Transfers Money from the member with ZCMemID to the member with ZRMemID, moving both
            // balances in one Commit.
            var respModel = new ToResultJson();

            //获取会员信息
            var zcmember = new MemCardService(_WorkContext).GetByID(model.ZCMemID);
            // Both members are looked up first; the outgoing one is checked before the incoming
            // one, and both missing cases return code 210010.
            var zrmember = new MemCardService(_WorkContext).GetByID(model.ZRMemID);
            if (zcmember == null)
            {
                return new ToResultJson(0, "210010", "转出会员信息不存在".T());
            }
            if (zrmember == null)
            {
                return new ToResultJson(0, "210010", "转入会员信息不存在".T());
            }
            //是否开启密码验证
            if (new SysArgumentService(_WorkContext).GetCacheByCompID().IsEnableSecurityPwd == 1 && zcmember.PassWord != SecureHelper.MD5(model.MemPassword))
            {
                // The password is checked only against the outgoing member and, as with
                // withdrawal, only when IsEnableSecurityPwd is 1.
                return new ToResultJson(0, "210009", "会员密码输入错误".T());
            }
            // Unlike withdrawal, a transfer of 0 is refused here; the amount must be strictly
            // positive.
            if (model.Money <= 0)
            {
                return new ToResultJson(0, "009902", "转账金额必须大于0".T());
            }
            //获取账户信息
            var zcmTurnover = new MemberAccountService(_WorkContext).GetByMemID(zcmember.Id);
            // Both account rows are loaded before the balance check, which is made only on the
            // outgoing side.
            var zrmTurnover = new MemberAccountService(_WorkContext).GetByMemID(zrmember.Id);
            if (zcmTurnover.Money < model.Money)
            {
                return new ToResultJson(0, "210013", "转出会员余额不足".T());
            }
            // Keeps both balances from before the transfer for the StartMoney of each log.
            var accoutMoney1 = zcmTurnover.Money;
            var accoutMoney2 = zrmTurnover.Money;
            //转出会员账户扣款
            zcmTurnover.Money = zcmTurnover.Money - model.Money;
            // The debit and the credit below are both written through the same context, so they
            // are saved by the same Commit.
            _MemberAccountRepository.Update(zcmTurnover);
            //转入会员账户入款
            zrmTurnover.Money = zrmTurnover.Money + model.Money;
            _MemberAccountRepository.Update(zrmTurnover);
            //保存余额变动记录
            var now = DateTime.Now;
            // The outgoing log uses BillCode "ZZ" plus the shared timestamp and a negative
            // ChangeMoney. Its ChangeInfo ends with the incoming card ID after a fixed marker,
            // which CreateTransferTicketMsg later cuts out, so changing this text changes the
            // receipt. A transfer of 200 from a balance of 500 gives 500, -200 and 300.
            var zcmLog = new MoneyLog()
            {
                Id = IdWorker.Current.nextId(),
                BillCode = "ZZ" + now.ToLongValue().ToString(),
                MemID = zcmember.Id,
                StartMoney = accoutMoney1,
                ChangeMoney = model.Money * -1,
                EndMoney = zcmTurnover.Money,
                ChangeType = 0,
                ChangeInfo = $"会员转出余额变动,转入会员卡号：{zrmember.CardID}".T(),
                CreateUid = _WorkContext.User.UID,
                CreateTime = now.ToLongValue(),
                CompID = _WorkContext.CompID,
                ShopID = _WorkContext.ShopID
            };
            _MoneyLogRepository.Create(zcmLog);
            // The incoming log uses the same timestamp with a positive ChangeMoney; with an
            // incoming balance of 50 and a transfer of 200 it records 50, 200 and 250.
            var zrmLog = new MoneyLog()
            {
                Id = IdWorker.Current.nextId(),
                BillCode = "TX" + now.ToLongValue().ToString(),
                MemID = zrmember.Id,
                StartMoney = accoutMoney2,
                ChangeMoney = model.Money,
                EndMoney = zrmTurnover.Money,
                ChangeType = 0,
                ChangeInfo = "会员转入余额变动".T(),
                CreateUid = _WorkContext.User.UID,
                CreateTime = now.ToLongValue(),
                CompID = _WorkContext.CompID,
                ShopID = _WorkContext.ShopID
            };
            _MoneyLogRepository.Create(zrmLog);
            //智能规则提醒
            try
            {
                // Runs the reminder rules for the incoming member with their new balance, before
                // Commit. Any exception is only logged, so a reminder failure still lets the
                // transfer commit.
                new MarketingRemindService(_WorkContext).HandleRuleRemindRewardLog(zrmember, new RuleRemindThresholdDto
                {
                    Money = zrmTurnover.Money
                });
            }
            catch (Exception e)
            {
                // Only the error is logged here; the transfer's status depends on Commit alone.
                LoggerHelper.Error($"余额转账智能规则提醒记录添加失败：{e.Message}", e);
            }
            //保存数据
            respModel.status = _UnitOfWork.Commit() ? 1 : 0;
            // Same success and failure split as the withdrawal, based on Commit's result.
            if (respModel.status == 1)
            {
                respModel.code = "000000";
                // Names both cards and the amount; this text also goes to the operation log.
                respModel.msg = string.Format("余额转账：会员[{0}]{1}向会员[{2}]{3}转入金额{4}", zcmember.CardID, zcmember.CardName, zrmember.CardID, zrmember.CardName, model.Money);
                if (model.APIVersionNumber > 0)
                {
                    // API callers get the outgoing log's Id as BillCode and notify code 909.
                    respModel.data = new { BillCode = zcmLog.Id, msgnotify = 909 };
                }
                else
                {
                    // The receipt is built for the outgoing member and shows that member's reduced
                    // balance.
                    respModel.data = this.CreateTransferTicketMsg(zcmLog, zcmember, zcmTurnover);
                }
            }
            else
            {
                // Failure returns status 0, code 009902 and no data.
                respModel.code = "009902";
                respModel.msg = "会员余额转账失败";
            }
            //操作日志
            CreateLog(null, null, ActionsType.Get, "会员余额转账".T(), respModel.msg, (byte)respModel.status);
            // As with withdrawal, early validation returns skip the operation log.
            return respModel;
        }

        /// <summary>
        /// 组装会员转账小票打印内容
        /// </summary>
        public object CreateTransferTicketMsg(MoneyLog zcmLog, MemCard member, MemberAccount memAcc)
        {
            // Builds the transfer receipt from the outgoing money log; its CreateUid gives the
            // operator and its ShopID gives both the shop and the print template.
            var master = new MasterService(_WorkContext).GetByID(zcmLog.CreateUid);
            var shopInfo = new ShopInfoService(_WorkContext).GetByID(zcmLog.ShopID);
            // Same layout as the withdrawal receipt: data.template holds the enabled parts and
            // data.order holds the transfer details.
            dynamic data = new ExpandoObject();
            dynamic template = new ExpandoObject();
            //获取打印模板
            var outputDto = new ShopPrintTemplateService(_WorkContext).GetByShopID(zcmLog.ShopID);
            var ticketTemp = outputDto.TicketTemplate;
            if (ticketTemp.logo.enable == 1)
            {
                template.logo = ticketTemp.logo;
            }
            #region 头部信息
            // Header fields are filled as on the withdrawal receipt, except that TicketType names
            // a balance transfer.
            List<TicketField> header_list = ticketTemp.header.Where(p => p.enable == 1).ToList();
            foreach (var item in header_list)
            {
                switch (item.key)
                {
                    case "ShopName":
                        item.value = shopInfo.ShopName;
                        break;
                    case "TicketType":
                        item.value = "余额转账";
                        break;
                    default:
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            template.header = header_list;
            #endregion
            #region 顶部信息
            // The BillCode field shows the outgoing log's ZZ bill code; the member and account
            // fields describe the outgoing member.
            List<TicketField> top_list = ticketTemp.top.Where(p => p.enable == 1).ToList();
            foreach (var item in top_list)
            {
                switch (item.key)
                {
                    case "BillCode":
                        item.value = zcmLog.BillCode;
                        break;
                    case "CardID":
                        item.value = member.CardID;
                        break;
                    case "OutCardID":
                        item.value = member.OutCardID;
                        break;
                    case "CardName":
                        item.value = member.CardName;
                        if (outputDto.IsPrivite == 1 && !string.IsNullOrEmpty(member.CardName))
                        {
                            item.value = member.CardName.Substring(0, 1) + "**";
                        }
                        break;
                    case "LevelName":
                        item.value = string.Empty;
                        var memLevel = new MemberLevelService(_WorkContext).GetByID(member.LevelID);
                        if (memLevel != null)
                        {
                            item.value = memLevel.LevelName;
                            if (memLevel.DiscountPercent != 1 && memLevel.DiscountPercent > 0)
                            {
                                item.value += "(" + (memLevel.DiscountPercent * 10).RemoveZero() + "折)";
                            }
                        }
                        break;
                    case "Mobile":
                        item.value = member.Mobile;
                        if (outputDto.IsPrivite == 1 && !string.IsNullOrEmpty(member.Mobile))
                        {
                            if (member.Mobile.Length < 11)
                            {
                                item.value = member.Mobile.Substring(0, 1) + "****";
                            }
                            else
                            {
                                item.value = member.Mobile.Substring(0, 3) + "****" + member.Mobile.Substring(7, 4);
                            }
                        }
                        break;
                    case "Money":
                        item.value = memAcc.Money.RemoveZero();//余额
                        break;
                    case "Point":
                        item.value = memAcc.Point.RemoveZero();//积分
                        break;
                    case "PlateNumber":
                        item.value = member.PlateNumber;
                        break;
                    default:
                        break;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            template.top = top_list;
            #endregion
            #region 底部信息
            List<TicketField> bottom_list = ticketTemp.bottom.Where(p => p.enable == 1).ToList();
            foreach (var item in bottom_list)
            {
                switch (item.key)
                {
                    case "CreateTime":
                        item.value = zcmLog.CreateTime.ToString().ToDate();
                        break;
                    case "LinkMobile":
                        // Here an empty or missing phone, operator name or address is printed as
                        // an empty string.
                        item.value = shopInfo == null ? string.Empty : (!string.IsNullOrEmpty(shopInfo.LinkMobile) ? shopInfo.LinkMobile : "");
                        break;
                    case "UserName":
                        item.value = master == null ? string.Empty : (!string.IsNullOrEmpty(master.UserName) ? master.UserName : "");
                        break;
                    case "Address":
                        item.value = shopInfo == null ? string.Empty : (!string.IsNullOrEmpty(shopInfo.Address) ? shopInfo.Address : "");
                        break;
                    case "Remark":
                        // Remark entries skip the size rule, as on the withdrawal receipt.
                        continue;
                }
                item.size = item.size == 8 ? 9 : item.size;
            }
            template.bottom = bottom_list;
            #endregion
            #region 页脚
            // The footer, QR code and support line follow the same enable rules as on the
            // withdrawal receipt.
            if (ticketTemp.footer.enable == 1)
            {
                template.footer = ticketTemp.footer;
                template.footer.size = template.footer.size == 8 ? 9 : template.footer.size;
            }
            #endregion
            //二维码
            if (ticketTemp.qrcode.enable == 1)
            {
                template.qrcode = ticketTemp.qrcode;
            }
            //技术支持
            if (_WorkContext.AgentTag == "welrelix")
            {
                template.support = new TicketField { value = "技术支持：示例收银系统", enable = 1 };
            }
            #region 模版数据
            // The order holds the incoming card ID, read back from the text after the last
            // seven-character card-ID marker in ChangeInfo (hence +7), and the amount, taken as
            // the absolute value of the negative ChangeMoney, so -200 prints as 200.
            data.template = template;
            //组织订单参数
            var order = new
            {
                zrmemCardId = zcmLog.ChangeInfo.Substring(zcmLog.ChangeInfo.LastIndexOf("转入会员卡号：") + 7),
                money = Math.Abs(zcmLog.ChangeMoney).RemoveZeroNum()
            };
            data.order = order;

            // Returns the same dynamic shape as the withdrawal receipt, with transfer fields in
            // order.
            return data;
            #endregion
        }
    }
}
