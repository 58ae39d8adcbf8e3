/*
 * Records advance-charge deposits against a hung order and saves them together. The constructor
 * builds every repository over the same write and read contexts of _UnitOfWork, so their changes
 * share one context. HandleHangingOrderDeposit takes the order and member from the first input
 * item and caps the bill at three deposits. It then adds each deposit in turn, refreshes the
 * bill's deposit list and commits once. After a successful commit it runs
 * OrderService.PureTreatment on the same hung order.
 */
using Luck.Common.Core;
using Luck.Common.Redis;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using Omu.ValueInjecter;
using Dapper;
using Luck.Garvetra.SMS;
using Luck.Common.Utility;
using Luck.Garvetra.Data;
using Luck.Common.Pay;
using System.Data.Entity;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 预存款业务
    /// </summary>
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// MySql Dapper helper built from the work context's connection string, kept alongside the
        /// EF-based repositories.
        /// </summary>
        private GarvetraDapperHelper _GarvetraWirteDapperHelper;
        private readonly IAdvanceChargeLogRepository _AdvanceChargeLogRepository;
        private readonly IOrderLogRepository _OrderLogRepository;
        private readonly IReservationOrderRepository _ReservationOrderRepository;
        private readonly IMemberAccountRepository _MemberAccountRepository;
        private readonly IMemCardRepository _MemCardRepository;
        private readonly IMoneyLogRepository _MoneyLogRepository;

        protected readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository = null;

        protected readonly IMemberCountCardRepository _MemberCountCardRepository = null;

        protected readonly IOrderPaymentRepository _OrderPaymentRepository = null;

        protected readonly IOrderTempRepository _OrderTempRepository = null;

        protected readonly IWxMemberRepository _WxMemberRepository = null;

        protected readonly ISysMemberConfigRepository _SysMemberConfigRepository = null;

        private readonly IReservationItemRepository _ReservationItemRepository;

        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        
        private readonly IGoodsClassRepository _GoodsClassRepository;
        
        private readonly IGoodsTimeRuleRepository _GoodsTimeRuleRepository;

        public AdvanceChargeService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Each repository receives the same Context and ReadContext, so changes staged through
            // any of them are part of the single Commit below.
            this._AdvanceChargeLogRepository = new AdvanceChargeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ReservationOrderRepository = new ReservationOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberCountChangeLogRepository = new MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberCountCardRepository = new MemberCountCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsTimeRuleRepository = new GoodsTimeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);


            this._OrderTempRepository = new OrderTempRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._WxMemberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._SysMemberConfigRepository = new SysMemberConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ReservationItemRepository = new ReservationItemRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GarvetraWirteDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
        }

        /// <summary>
        /// 挂单订单预存款
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public ToResultJson HandleHangingOrderDeposit(AddAdvanceChargeListDto input)
        {
            var _result = new ToResultJson();
            string memberID = string.Empty;
            string billCode = string.Empty;
            string hangingOrderID = string.Empty;

            OrderLog orderLog = new OrderLog();
            var advanceChargeLogList = new List<AdvanceChargeLog>();
            // The order, bill and member come from the first item only; the HangingOrderID of
            // later items is not read here.
            if (input.AddAdvanceChargeList != null && input.AddAdvanceChargeList.Count > 0)
            {
                AddAdvanceChargeDto advanceCharge = input.AddAdvanceChargeList.FirstOrDefault();
                hangingOrderID = advanceCharge.HangingOrderID;
                memberID = advanceCharge.MemberID;

                // The lookup filters by company as well as Id, so an order belonging to another
                // company is reported as missing with 300901.
                orderLog = this._OrderLogRepository.GetAll(true).Where
                    (s => s.CompID == _WorkContext.CompID && s.Id == hangingOrderID).FirstOrDefault();
                if (orderLog == null)
                {
                    return new ToResultJson(0, "300901", "挂单订单信息不存在！");
                }
                billCode = orderLog.BillCode;
                var depositNum = GetAdvanceChargeNum(billCode);
                // depositNum from GetAdvanceChargeNum plus the new items may not exceed three.
                // With 2 recorded and 2 requested, 4 > 3 is rejected with 360022 before anything
                // is written; 1 recorded plus 2 requested equals 3 and passes.
                if (depositNum + input.AddAdvanceChargeList.Count > 3)
                {
                    return new ToResultJson(0, "360022");
                }
                // With no member supplied, the company's card whose CardID is "0000" provides the
                // member; if no such card exists, memberID stays empty.
                if (string.IsNullOrWhiteSpace(memberID))
                {
                    var memberCard = this._MemCardRepository.GetAll(true).FirstOrDefault(s => s.CardID == "0000" && s.CompID == _WorkContext.CompID);
                    if (memberCard != null)
                    {
                        memberID = memberCard.Id;
                    }
                }
                //预存款记录
                advanceChargeLogList = this._AdvanceChargeLogRepository.GetAll(true).Where(s => 
                        s.CompID == _WorkContext.CompID && (s.Status == 0

                        || (s.Status == 1 && s.PaymentAmount- s.RefundAmount>0))
                        && s.BillCode == billCode                       
                    ).ToList();
            }
            // Each call gets the bill's current logs: Status 0, or Status 1 whose PaymentAmount
            // minus RefundAmount is above zero. A log with 100 paid and 100 refunded is left out.
            foreach (var item in input.AddAdvanceChargeList)
            {
                // Every item is set to the resolved member, replacing whatever MemberID the caller
                // sent.
                item.MemberID = memberID;
                _result = AddAdvanceChargeLog(item, 0, null, item.MemberPwd, "", advanceChargeLogList, orderLog);
                // The first failing item returns its result at once, so UpdateDepositList, the
                // order update and Commit do not run.
                if (_result.status == 0)
                {
                    return _result;
                }
            }
            //更新订单预存款记录列表
            UpdateDepositList(billCode, memberID, 0);
            if (orderLog != null)
            {
                // The hung order is pointed at the resolved member, which may be the "0000" card's
                // member.
                orderLog.MemID = memberID;
                this._OrderLogRepository.Update(orderLog);
            }
            // The commit outcome sets the status; a failed commit returns 009902.
            _result.status = this._UnitOfWork.Commit() ? 1 : 0;
            if (_result.status == 1)
            {
                //----------------------定时任务抹零(挂单中的定时任务是却少添加的)
                OrderService orderService = new OrderService(_WorkContext);
                // PureTreatment runs only after a successful commit, so if it fails, its error is
                // returned while the committed deposits remain.
                ToResultJson timeResult = orderService.PureTreatment(hangingOrderID);
                if (timeResult.status == 0)
                {
                    return timeResult;
                }
                // On success the caller gets the bill code in extend and code 000000.
                _result.extend = orderLog.BillCode;
                _result.code = "000000";
                return _result;
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

    }
}
