/*
 * Builds sales and membership statistics for a shop over a time range, and records the closing of
 * a staff shift. Each report method turns its bounds into long values with ToLongValue and loads
 * the payment dictionary once through GetPaymentsDic, or delegates to a method that does. It then
 * feeds the same bounds, shop, employee and dictionary to a series of per-category statistics
 * calls (card sales, delays, top-ups, count recharges, consumption and their revocations or
 * returns), and nets and merges their results into one DTO. The today methods fix the range to the
 * current day and take the shop, and usually the user, from _WorkContext. All repositories share
 * one unit of work, and SaveShiftTurnOverData saves its changes with a single commit at the end.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Luck.Common.Extensions;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 统计服务
    /// </summary>
    public partial class DataStatisticsService : ServiceBase
    {
        #region 依赖注入
        /// <summary>
        /// 每日报表统计存储库
        /// </summary>
        protected readonly IDailyStatementStatisticsRepository _DailyStatementStatisticsRepository;
        /// <summary>
        /// 订单日志存储库
        /// </summary>
        protected readonly IOrderLogRepository _OrderLogRepository;
        /// <summary>
        /// 订单明细存储库
        /// </summary>
        protected readonly IOrderDetailRepository _OrderDetailRepository;
        /// <summary>
        /// 支付方式存储库
        /// </summary>
        protected readonly IOrderPaymentRepository _OrderPaymentRepository;
        /// <summary>
        /// 会员卡存储库
        /// </summary>
        protected readonly IMemCardRepository _MemCardRepository;
        /// <summary>
        /// 会员延期日志存储库
        /// </summary>
        protected readonly IMemberDelayLogRepository _MemberDelayLogRepository;
        /// <summary>
        /// 会员卡余额充值
        /// </summary>
        protected readonly ITopUpOrderRepository _TopUpOrderRepository;
        /// <summary>
        /// 会员卡次卡
        /// </summary>
        protected readonly IRechargeCountOrderRepository _RechargeCountOrderRepository;
        /// <summary>
        /// 会员回收记录表
        /// </summary>
        protected readonly IWithdrawalOrderRepository _WithdrawalOrderRepository;

        /// <summary>
        /// 用户交班数据统计
        /// </summary>
        protected readonly IUserShiftTurnoverStatisticsRepository _UserShiftTurnoverStatisticsRepository;
        
        /// <summary>
        /// 会员账户
        /// </summary>
        protected readonly IMemberAccountRepository _IMemberAccountRepository;
        
        /// <summary>
        /// 卡订单
        /// </summary>
        protected readonly ISellingCardOrderRepository _SellingCardOrderRepository;
        /// <summary>
        /// 商品明细
        /// </summary>
        protected readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;
        /// <summary>
        /// Dapper
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
         /// <summary>
        /// 构造方法
        /// </summary>
        public DataStatisticsService(Luck.Server.Application.ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Every repository below is built on the same _UnitOfWork write Context and
            // ReadContext, so SaveShiftTurnOverData can save its update, create and deletes
            // through the single _UnitOfWork.Commit call at its end.
            this._DailyStatementStatisticsRepository = new DailyStatementStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._MemberDelayLogRepository = new MemberDelayLogRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._RechargeCountOrderRepository = new RechargeCountOrderRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._WithdrawalOrderRepository = new WithdrawalOrderRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._IMemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._UserShiftTurnoverStatisticsRepository = new UserShiftTurnoverStatisticsRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._SellingCardOrderRepository = new SellingCardOrderRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            this._OrderVenueDetailRepository = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            // Opened against _WorkContext.ReadConnectString with the MySql database type,
            // separately from the contexts handed to the repositories.
            _GarvetraDapperHelper = new Garvetra.Domain.GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql,_WorkContext.ReadConnectString);
        }
        #endregion

        #region 获取本日统计数据
        /// <summary>
        /// 获取本日统计数据（报表数据）
        /// </summary>
        public DailyStatementStatisticsDto GetAppTodayStatementStatistics()
        {
            // Formatting Today with a fixed time and parsing it back gives midnight and 23:59:59
            // of the same date, so the end bound is the day's last whole second.
            DateTime _NowDT = DateTime.Today;
            DateTime _SD = DateTime.Parse(_NowDT.ToString("yyyy-MM-dd 00:00:00"));
            DateTime _ED = DateTime.Parse(_NowDT.ToString("yyyy-MM-dd 23:59:59"));

            // Scoped to the work context's shop, with an empty employee ID and the default edition
            // value 0.
            return GetDailyStatementStatisticsByDate(_SD, _ED, _WorkContext.ShopID, "");
        }

        /// <summary>
        /// 按日期获取统计数据
        /// </summary>
        /// <param name="_SD">开始日期</param>
        /// <param name="_ED">结束日期</param>
        /// <param name="shopId">门店ID</param>
        /// <param name="userId">员工ID</param>
        /// <param name="IsNewEdition">判断是几代产品报表，0（默认）是4代及之前的，1是5代的，2是移动端</param>
        /// <returns>统计数据</returns>
        public DailyStatementStatisticsDto GetDailyStatementStatisticsByDate(DateTime _SD, DateTime _ED, string shopId, string userId,int IsNewEdition = 0)
        {
            // Both bounds are converted once here and shared by every statistics call below, so
            // all categories cover exactly the same range.
            long _SDL = _SD.ToLongValue();
            long _EDL = _ED.ToLongValue();
            // Loaded once and passed to each statistics call and to GetRefundPayMentByOrder
            // instead of being fetched per category.
            var paymentDictionary = GetPaymentsDic();
            //指定日的报表统计
            var _Model1 = GetDailyMemberStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            var _Model2 = GetDailyMemberDelayStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            var _Model3 = GetDailyTopUpStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            // _Model8 and _Model9 hold the revocation counterparts of the top-up and
            // count-recharge figures; they are combined with _Model3 and _Model4 further down.
            var _Model8 = GetDailyTopUpRevokeStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            var _Model4 = GetDailyRechargeCountStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            var _Model9 = GetDailyRechargeCountRevokeStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            // Defaults keep every consume model non-null whichever branch runs below.
            var _Model5 = new DailyConsumeStatisticsDto();
            var _Model6 = new DailyConsumeReturnStatisticsDto();
            var _Model11 = new DailyConsumeStatisticsDto();
            var _Model12 = new DailyConsumeReturnStatisticsDto();
            // Edition 0 loads the consume and return statistics once with the method's default
            // edition argument. Any other value loads them twice: argument 1 into
            // _Model11/_Model12 and argument 2 into _Model5/_Model6. Either way _Model5/_Model6
            // feed the main consume fields.
            if (IsNewEdition == 0)
            {
                _Model5 = GetNewDailyConsumeStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
                _Model6 = GetNewDailyConsumeReturnStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary);
            }
            else
            {
                _Model11 = GetNewDailyConsumeStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary , 1);
                _Model12 = GetNewDailyConsumeReturnStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary , 1);
                _Model5 = GetNewDailyConsumeStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary , 2);
                _Model6 = GetNewDailyConsumeReturnStatisticsByDate(_SDL, _EDL, shopId, userId, paymentDictionary , 2);
            }

            var model = new DailyStatementStatisticsDto();
            //会员卡办理-会员充值-会员延期-次卡充值退款
            model.InjectFrom(_Model1);
            model.WithdrawalCashTotalAmount = GetWithdrawalCashTotalAmountByDate(_SDL, _EDL, shopId, userId);
            // Set here from _Model2 and later increased by the delay-card refund amounts.
            model.MemberDelayTotalAmount = _Model2.DelayTotalAmount;
            // Only the TotalInCome figure of the income result is kept; its detail is not copied
            // in this report.
            model.TotalInCome = GetPerformanceTotalInComeByDate(_SDL, _EDL, shopId, userId, paymentDictionary).TotalInCome;

            model.MemberTopUpCount = _Model3.MemberTopUpCount;
            // The top-up total is netted against revocations, e.g. 500 topped up and 100 revoked
            // gives 400. The top-up count and gift amount come from _Model3 alone.
            model.TopUpTotalAmount = _Model3.TopUpTotalAmount - _Model8.TopUpTotalAmount;
            model.TopUpGiveAmount = _Model3.TopUpGiveAmount;
            model.TopUpDetail = ConsumeAndReturnToUnion(_Model3.TopUpDetail, _Model8.TopUpDetail);
            model.MemberRechargeCount = _Model4.MemberRechargeCount;
            // When the revocation detail list is null the added term is zero, so a total of 300
            // stays 300. Otherwise the sum of its amount values is added. The same rule applies to
            // the balance-and-points total below.
            model.RechargeCountTotalAmount = _Model4.RechargeCountTotalAmount + (_Model9.RechargeCountDetail != null ? _Model9.RechargeCountDetail.Sum(p => p.amount) : decimal.Zero);
            model.RechargeCountPreferentialDetail = _Model4.RechargeCountPreferentialDetail;
            model.RechargeCountDetail = ConsumeAndReturnToUnion(_Model4.RechargeCountDetail, _Model9.RechargeCountDetail);
            model.RechargeCountYeandJfTotalAmount = _Model4.RechargeCountYeandJfTotalAmount + (_Model9.RechargeCountYeandJfDetail != null ? _Model9.RechargeCountYeandJfDetail.Sum(p => p.amount) : decimal.Zero);

            model.ConsumeCount = _Model5.ConsumeCount;
            model.MemberConsumeNum = _Model5.MemberConsumeNum;
            model.SankeConsumeNum = _Model5.SankeConsumeNum;
            // The return total is added, not subtracted, so it enters with whatever sign the
            // return statistics give it.
            model.ConsumeTotalAmount = _Model5.ConsumeTotalAmount + _Model6.ReturnGoodsTotalAmount;
            model.PostageTotalAmount = _Model5.PostageTotalAmount;
            model.PreferentialDetail = _Model5.PreferentialDetail;

            //油服业绩
            if (IsNewEdition == 1)
            {
                // Oil-service fields are filled only for edition 1; for any other value they keep
                // the DTO's defaults.
                model.OilConsumeCount = _Model11.ConsumeCount;
                model.OilMemberConsumeNum = _Model11.MemberConsumeNum;
                model.OilSankeConsumeNum = _Model11.SankeConsumeNum;
                model.OilConsumeTotalAmount = _Model11.ConsumeTotalAmount + _Model12.ReturnGoodsTotalAmount;
                model.OilPreferentialDetail = _Model11.PreferentialDetail;

            }


            //退货流水支付方式合计计算
            var refundpayment = GetNewRefundPayMent(_SDL, _EDL, shopId, userId);
            // Math.Abs makes the refund total positive whatever sign the payment rows carry, e.g.
            // rows of -30 and -20 sum to -50 and are stored as 50.
            model.ReturnGoodsTotalAmount = Math.Abs(refundpayment.Sum(p => p.PayAmount));
            // GetRefundPayMentByOrder picks refund payments by the code list given: 20 and 23 for
            // the card-sale breakdown, 19 for the delay breakdown.
            var returnGoodsDetailSaleCard = GetRefundPayMentByOrder(refundpayment, new List<int>() { 20, 23 }, paymentDictionary);
            var returnGoodsDetailDelayCard = GetRefundPayMentByOrder(refundpayment, new List<int>() { 19 }, paymentDictionary); 
            // Each detail field merges the forward list (first argument) with its return or refund
            // list (second argument) through ConsumeAndReturnToUnion.
            model.ConsumeDetail = ConsumeAndReturnToUnion(_Model5.ConsumeDetail, _Model6.ReturnGoodsDetail);
            if (IsNewEdition == 1)
            {
                model.OilConsumeDetail = ConsumeAndReturnToUnion(_Model11.ConsumeDetail, _Model12.ReturnGoodsDetail);
            }
            model.SaleCardDetail = ConsumeAndReturnToUnion(_Model1.SaleCardDetail, returnGoodsDetailSaleCard);
            model.MemberDelayDetail = ConsumeAndReturnToUnion(_Model2.MemberDelayDetail, returnGoodsDetailDelayCard);
            // These += steps build on earlier values: SaleCardAmount from the injected _Model1 and
            // MemberDelayTotalAmount from _Model2. Moving them above those assignments would lose
            // the refund adjustment. For example, an injected 800 plus refund amounts summing to
            // -100 gives 700.
            model.SaleCardAmount += returnGoodsDetailSaleCard.Sum(p=>p.amount);
            model.MemberDelayTotalAmount += returnGoodsDetailDelayCard.Sum(p => p.amount);
            // Group-buy vouchers are queried for the same range, shop and employee and set last.
            model.GroupBuyVouchers = GetGroupBuyVouchersByDate(_SDL, _EDL, shopId, userId);
            return model;
        }
        #endregion

        #region 获取本日业绩统计数据--租户端使用(目前没更新新数据字段)
        /// <summary>
        /// 获取本日业绩统计数据--基础数据
        /// </summary>
        /// <returns>业绩统计数据--基础数据</returns>
        public PerformanceStatisticsBaseDto GetAppTodayPerformanceBase()
        {
            // Same whole-day bounds as the statement report, converted straight to long values.
            // Shop and employee both come from _WorkContext, so the figures cover only the current
            // context's user.
            DateTime _NowDT = DateTime.Today;
            long _SD = DateTime.Parse(_NowDT.ToString("yyyy-MM-dd 00:00:00")).ToLongValue();
            long _ED = DateTime.Parse(_NowDT.ToString("yyyy-MM-dd 23:59:59")).ToLongValue();

            var model = new PerformanceStatisticsBaseDto();
            var paymentDictionary = GetPaymentsDic();
            var _Model1 = GetDailyMemberStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model2 = GetDailyRechargeCountStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model8 = GetDailyRechargeCountRevokeStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model3 = GetDailyConsumeStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model4 = GetDailyConsumeReturnStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model5 = GetDailyTopUpStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model6 = GetDailyTopUpRevokeStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            // Only four headline figures are set: the open-card count, consumption plus returns,
            // and the count-recharge and top-up totals, each net of its revocations. For example,
            // 600 recharged with 150 revoked gives 450.
            model.OpenCardNum = _Model1.OpenCardNum;
            model.ConsumeTotalAmount = _Model3.ConsumeTotalAmount + _Model4.ReturnGoodsTotalAmount;
            model.RechargeCountTotalAmount = _Model2.RechargeCountTotalAmount - _Model8.RechargeCountTotalAmount;
            model.TopUpTotalAmount = _Model5.TopUpTotalAmount - _Model6.TopUpTotalAmount;
            return model;
        }

        /// <summary>
        /// 获取本日业绩统计数据
        /// </summary>
        /// <returns>业绩统计数据</returns>
        public PerformanceStatisticsDto GetAppTodayPerformanceStatistics()
        {
            // As in the base method, the range is today and the scope is the context's shop and
            // user, but totals are taken from the forward statistics as they are, with no
            // revocation adjustment.
            DateTime _NowDT = DateTime.Today;
            long _SD = DateTime.Parse(_NowDT.ToString("yyyy-MM-dd 00:00:00")).ToLongValue();
            long _ED = DateTime.Parse(_NowDT.ToString("yyyy-MM-dd 23:59:59")).ToLongValue();

            var paymentDictionary = GetPaymentsDic();
            var _Model1 = GetDailyMemberStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model2 = GetDailyMemberDelayStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model5 = GetDailyTopUpStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model6 = GetDailyRechargeCountStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model7 = GetDailyConsumeStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model3 = GetDailyConsumeReturnStatisticsByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            var _Model4 = GetPerformanceTotalInComeByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID, paymentDictionary);
            // Most fields are copied directly from the per-category models. Redeemed points and
            // cash withdrawals are queried separately for the same range and scope.
            var model9 = new PerformanceStatisticsDto()
            {
                OpenCardNum = _Model1.OpenCardNum,
                SaleCardAmount = _Model1.SaleCardAmount,
                MemberDelayTotalCash = _Model2.MemberDelayTotalCash,
                MemberDelayTotalMoney = _Model2.MemberDelayTotalMoney,
                MemberDelayTotalAmount = _Model2.DelayTotalAmount,
                SaleCardDetail = _Model1.SaleCardDetail,
                MemberDelayDetail = _Model2.MemberDelayDetail,
                ConsumeTotalAmount = _Model7.ConsumeTotalAmount,
                ConsumeDetail = _Model7.ConsumeDetail,
                PreferentialDetail=_Model7.PreferentialDetail,
                PostageTotalAmount = _Model7.PostageTotalAmount,
                RedeemTotalPoint = GetRedeemTotalPointByDate(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID),
                TopUpTotalAmount = _Model5.TopUpTotalAmount,
                TopUpGiveAmount = _Model5.TopUpGiveAmount,
                TopUpDetail = _Model5.TopUpDetail,
                WithdrawalCashTotalAmount = GetWithdrawalCashTotalAmountByDate(_SD, _ED, _WorkContext.ShopID , _WorkContext.UID),
                RechargeCountTotalAmount = _Model6.RechargeCountTotalAmount,
                RechargeCountPreferentialDetail = _Model6.RechargeCountPreferentialDetail,
                RechargeCountDetail = _Model6.RechargeCountDetail,
            };
            //info 退货流水支付方式合计计算
            var refundpayment = GetRefundPayMent(_SD, _ED, _WorkContext.ShopID, _WorkContext.UID);
            // Refunds come from GetRefundPayMent here, not GetNewRefundPayMent. The total is made
            // positive with Math.Abs, and the breakdown is built with a null code list.
            model9.ReturnGoodsTotalAmount = Math.Abs(refundpayment.Sum(p => p.PayAmount));
            model9.ReturnGoodsDetail = GetRefundPayMentByOrder(refundpayment, null, paymentDictionary);
            // Both the income total and its detail come from _Model4, whereas the statement report
            // keeps only the total.
            model9.TotalInCome = _Model4.TotalInCome;
            model9.TotalInComeDetail = _Model4.TotalInComeDetail;
            return model9;
        }
        #endregion

        #region 获取本日业绩统计数据--租户端使用(更新了新数据字段)
        /// <summary>
        /// 获取租户端业绩报表数据
        /// </summary>
        /// <returns>业绩统计数据--基础数据</returns>
        public AppReportPerformanceStatisticsBaseDto GetAppReportPerformanceStatistic(DateTime _SD, DateTime _ED,string shopId,string uid)
        {
            // The given dates are widened to whole days, so a start at 14:30 still begins at that
            // day's 00:00:00 and the end runs to 23:59:59 of the end date, whatever time parts
            // were passed.
            long _SDL = DateTime.Parse(_SD.ToString("yyyy-MM-dd 00:00:00")).ToLongValue();
            long _EDL = DateTime.Parse(_ED.ToString("yyyy-MM-dd 23:59:59")).ToLongValue();
            // An explicit shopId wins. Without one, the context's ShopID is used only when it
            // differs from MShopID; otherwise the shop scope stays an empty string. The employee
            // scope is the given uid, or an empty string when none is given.
            string a_shopId = "";
            string a_uid = "";
            if(!string.IsNullOrEmpty(shopId))
            {
                a_shopId = shopId;
            }
            else
            {
                if(_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    a_shopId = _WorkContext.ShopID;
                }
            }
            if(!string.IsNullOrEmpty(uid))
            {
                a_uid = uid;
            }
            var model = new AppReportPerformanceStatisticsBaseDto();
            var paymentDictionary = GetPaymentsDic();
            var _Model1 = GetDailyMemberStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            var _Model3 = GetDailyTopUpStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            var _Model4 = GetDailyTopUpRevokeStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            var _Model5 = GetDailyConsumeStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            var _Model6 = GetDailyConsumeReturnStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            var _Model7 = GetDailyRechargeCountStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            var _Model8 = GetDailyRechargeCountRevokeStatisticsByDate(_SDL, _EDL, a_shopId, a_uid, paymentDictionary);
            model.OpenCardNum = _Model1.OpenCardNum;
            // The consume count is reduced by the number of return records for the same scope,
            // e.g. 40 sales and 3 returns give 37. The amount adds the return total to the
            // consumption total.
            model.ConsumeCount = _Model5.ConsumeCount - GetDailyConsumeReturnStatisticsByDateCount(_SDL, _EDL, a_shopId, a_uid);
            model.ConsumeTotalAmount = _Model5.ConsumeTotalAmount + _Model6.ReturnGoodsTotalAmount;
            // Top-up and count-recharge amounts are each netted against their revocation totals.
            model.TopUpTotalAmount = _Model3.TopUpTotalAmount - _Model4.TopUpTotalAmount;
            model.RechargeCountTotalAmount = _Model7.RechargeCountTotalAmount - _Model8.RechargeCountTotalAmount;
            return model;
        }
        #endregion

        #region="交班数据操作"

        /// <summary>
        /// 保存交班数据
        /// </summary>
        public ToResultJson SaveShiftTurnOverData(string remark)
        {
            // Loads every open shift record (TurnOverStatus 0) of the current company, shop and
            // operator. No ordering is applied, so the record kept below is whichever the query
            // returns first.
            var listsut = _UserShiftTurnoverStatisticsRepository.Get(p => p.CompID == _WorkContext.CompID
                    && p.ShopID == _WorkContext.ShopID && p.OperatorUid == _WorkContext.User.UID && p.TurnOverStatus == 0).ToList();
            if (!listsut.Any())
            {
                // With no open record the hand-over is refused with code 999999 and nothing is
                // written.
                return new ToResultJson(0,"999999","交班数据异常");
            }
            UserShiftTurnoverStatistics firstModel=null;
            // The first open record is closed and a single new open record is created in its
            // place; every other open record is deleted.
            for (int i = 0; i < listsut.Count; i++)
            {
                if (i == 0)
                {
                    firstModel = listsut.ElementAt(i);
                    // Closing sets status 1 and stores the caller's remark on this record.
                    firstModel.TurnOverStatus = 1;
                    firstModel.Remark = remark;
                    _UserShiftTurnoverStatisticsRepository.Update(firstModel);
                    // Serialised once and reused for both preferential-detail fields of the new
                    // record, which start from an empty PreferentialData while the other detail
                    // fields are empty strings.
                    var shiftTurnPreferentialData = JsonConvert.SerializeObject(new PreferentialData());
                    // The new record's StatisticalTime and TurnOverTime are both the closed
                    // record's TurnOverTime plus one, e.g. a closed TurnOverTime of 1000 gives
                    // 1001.
                    var turnmodel = new UserShiftTurnoverStatistics()
                    {
                        Id = Garvetra.Core.IdWorker.Current.nextId(),
                        CompID = _WorkContext.CompID,
                        ShopID = _WorkContext.ShopID,
                        OperatorUid = _WorkContext.User.UID,
                        StatisticalTime = firstModel.TurnOverTime + 1,
                        TurnOverStatus = 0,
                        OpenCardDetail = string.Empty,
                        ConsumeDetail = string.Empty,
                        PreferentialDetail = shiftTurnPreferentialData,
                        TopUpDetail = string.Empty,
                        RechargeCountDetail = string.Empty,
                        RechargeCountPreferentialDetail = shiftTurnPreferentialData,
                        ReturnGoodsDetail = string.Empty,
                        TotalInComeDetail = string.Empty,
                        Remark = string.Empty,
                        TurnOverTime = firstModel.TurnOverTime + 1,
                        SaleCardDetail = string.Empty,
                        MemberDelayDetail = string.Empty
                    };
                    _UserShiftTurnoverStatisticsRepository.Create(turnmodel);
                }
                else
                {
                    // Extra open records are deleted rather than closed.
                    _UserShiftTurnoverStatisticsRepository.Delete(listsut.ElementAt(i));
                }
            }
            
            // All the update, create and delete calls above are saved by this one Commit; status
            // is 1 when it returns true, else 0.
            var result = new ToResultJson()
            {
                status = _UnitOfWork.Commit()?1:0
            };

            if (result.status == 1)
            {
                result.code = "000000";
                // On success the result carries the closed record's Id and printType 913.
                result.data = new { id = firstModel.Id, printType = 913 };
                return result;
            }
            
           // A failed commit returns status 0 with code 009902.
           return new ToResultJson(0,"009902");
        }

        #endregion
    }
}
