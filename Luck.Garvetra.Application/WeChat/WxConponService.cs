/*
 * Serves the WeChat side's coupon queries for a member: coupons they may claim, issued coupons
 * usable on one order, their own coupons by status, and the detail of one issued coupon. Coupon
 * definitions (ConponInfo) and issued coupons (send logs) are kept apart; wherever both are
 * returned, the issued record's dates, code and often its quota override the definition's. Every
 * query is limited to the company in _WorkContext, and all but the order-coupon lookup also to its
 * shop. GetUsableCoupon hands goods lookup and coupon eligibility to OrderDetailService and
 * ConponService, both built on the same _WorkContext.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application.WeChat
{
    /// <summary>
    /// 微信端  优惠券相关接口
    /// </summary>
    public class WxConponService : ServiceBase
    {
        /// <summary>
        /// Each repository is created once in the constructor and then only read from.
        /// </summary>
        private readonly IConponUseLogRepository _ConponUseLogRepository;
        private readonly IConponInfoRepository _ConponInfoRepository;
        private readonly IConponSendLogRepository _ConponSendLogRepository;
        private readonly IMemberAccountRepository _MemberAccountRepository;
        private readonly IMoneyLogRepository _MoneyLogRepository;
        private readonly IPointLogRepository _PointLogRepository;
        private readonly IMemCardRepository _MemCardRepository;
        /// <summary>
        /// Protected rather than private, so classes deriving from this service can also read order
        /// logs.
        /// </summary>
        protected readonly IOrderLogRepository _OrderLogRepository;



        public WxConponService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Every repository is built on the same _UnitOfWork write Context and ReadContext from
            // ServiceBase, so they all work through one pair of contexts.
            _ConponUseLogRepository = new ConponUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

        }



        /// <summary>
        /// 获取会员可领取优惠券
        /// </summary>
        /// <returns></returns>
        public List<WxConponInfoDto> ConponList(string levelId)
        {

            // Only coupons of the current company and shop that are not deleted and are flagged
            // for WeChat display are loaded. The level rule is then applied to the loaded rows:
            // LimitMemLevelWay 0 means any level, 1 means levelId must be one of the
            // comma-separated LimitMemLevel entries, and any other value drops the coupon. For
            // example, LimitMemLevel "a,b" with levelId "b" is kept, while levelId "c" is dropped.
            return _ConponInfoRepository.Get(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.IsDelete == 0 && x.IsAllowWechatShow == 1)
                .ToList().Where(p =>  //先判断是否限制领取
                                           p.LimitMemLevelWay == 0 ||
                                           //判断能不能领取
                                          (p.LimitMemLevelWay == 1 && p.LimitMemLevel.Split(',').ToArray().Contains(levelId))).Select(p => new WxConponInfoDto()
                                          {
                                              Id = p.Id,
                                              Title = p.Title,
                                              Category = p.Category,
                                              Quota = p.Quota,
                                              UseType = p.UseType,
                                              WithUseAmount = p.WithUseAmount,
                                              DiscountWay = p.DiscountWay,
                                              DiscountValue = p.DiscountValue,
                                              DiscountStartValue = p.DiscountStartValue,
                                              DiscountEndValue = p.DiscountEndValue,
                                              DiscountGoodsCode = p.DiscountGoodsCode,
                                              ValidType = p.ValidType,
                                              ValidStartTime = p.ValidStartTime,
                                              ValidEndTime = p.ValidEndTime,
                                              ValidDays = p.ValidDays,
                                              ReceiveMode = p.ReceiveMode,
                                              ReceiveCost = p.ReceiveCost,
                                              IsLimitReceiveTotal = p.IsLimitReceiveTotal,
                                              LimitReceiveTotal = p.LimitReceiveTotal,
                                              IsLimitUse = p.IsLimitUse,
                                              LimitUseDays = p.LimitUseDays,
                                              LimitUseCount = p.LimitUseCount,
                                              IsLimitReceive = p.IsLimitReceive,
                                              LimitReceiveDays = p.LimitReceiveDays,
                                              LimitReceiveCount = p.LimitReceiveCount,
                                              LimitGoodsWay = p.LimitGoodsWay,
                                              LimitGoods = p.LimitGoods,
                                              LimitShopWay = p.LimitShopWay,
                                              LimitShop = p.LimitShop,
                                              LimitDateTime = p.LimitDateTime,
                                              LimitDateTimeWay = p.LimitDateTimeWay,
                                              IsAllowManyTimesUse = p.IsAllowManyTimesUse,
                                              IsAllowWechatShow = p.IsAllowWechatShow,
                                              Message = p.Message,
                                              SendCount = p.SendCount
                                          }).ToList();
        }

        /// <summary>
        /// 获取订单可用优惠券
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="billCodeId"></param>
        /// <returns></returns>
        public List<WxConponInfoDto> GetUsableCoupon(string memId, string billCodeId)
        {
            // Result list; it stays empty when the order is not found.
            List<WxConponInfoDto> Stock = new List<WxConponInfoDto>();
     
            // The order must match billCodeId, belong to memId and sit in the current company;
            // otherwise the method returns an empty list rather than null.
            OrderLog orderLog = _OrderLogRepository.Find(x => x.Id == billCodeId && x.MemID == memId && x.CompID == _WorkContext.CompID);
            if (orderLog != null)
            {
                
                #region 获取订单商品
                var orderDetailService = new OrderDetailService(_WorkContext);
                var orderDetails = orderDetailService.GetMemOrderDetailList(orderLog.BillCode);
                // One GoodsID per order detail line, so the same goods can appear more than once.
                List<string> billGoods =orderDetails.Select(x => x.GoodsID).ToList();
                if (billGoods == null)
                {
                    return null;
                      
                }
                #endregion

                #region 可用优惠券列表
                var conponService = new ConponService(_WorkContext);
                // ConponService decides which coupon definitions apply to these goods in the
                // current shop; of those, only SELF and ORDER categories are kept.
                var conponAllows = conponService.AllowConpon(billGoods, _WorkContext.ShopID);
                var conponList = conponAllows.Where(x => x.Category == (int)ConponFromEnum.SELF || x.Category == (int)ConponFromEnum.ORDER);

                if (conponList == null)
                {
                    return null;
                     
                }
                #endregion
                #region 筛选规则
                // Today's date in the ToShortValue form, the same form as the stored EndTime, so a
                // coupon ending today is still returned.
                long yimd = DateTime.Now.ToShortValue();

                // The member's issued coupons that are in state NoUse or NoUnfreeze, have not been
                // transferred and have not yet ended.
                var conponSendList = _ConponSendLogRepository.Get(x => x.MemID == memId && (x.State == (int)ConponSendStateEnum.NoUse || x.State == (int)ConponSendStateEnum.NoUnfreeze) && x.EndTime >= yimd && x.CompID == _WorkContext.CompID && x.IsTransferred == 0).ToList();

                if (conponSendList == null)
                {
                    return null;
                }
                foreach (var item in conponSendList)
                {
                    // Each issued coupon is matched to an allowed definition by ConponID. Issued
                    // coupons whose definition was not allowed for this order, or whose time-limit
                    // rule fails in CheckLimitDateTime, are skipped.
                    var conpon = conponList.Where(x => x.Id == item.ConponID).FirstOrDefault();

                    //判断限时券 

                    if (conpon != null && conponService.CheckLimitDateTime(conpon.LimitDateTimeWay, conpon.LimitDateTime))
                    {
                        // UseType 1 entries are added without comparing WithUseAmount against the
                        // order. UseType values other than 1 or 2 are never added.
                        if (conpon.UseType == 1)//满减
                        {
                            WxConponInfoDto auc = new WxConponInfoDto();
                            // InjectFrom copies the matching properties from the definition; the
                            // issued coupon's dates, send-log Id and code are then written over
                            // them.
                            auc.InjectFrom(conpon);
                            auc.StartTime = item.StartTime;
                            auc.EndTime = item.EndTime;
                            //发送券记录ID
                            auc.ConponSendId = item.Id;
                            auc.ConponCode = item.ConponCode;

                            // When DiscountWay is CONPON, the amount issued to this member
                            // replaces the definition's value. For example, a definition
                            // DiscountValue of 10 with an issued Quota of 8 yields 8.
                            if (conpon.DiscountWay == (int)ConponDiscount.CONPON)
                            {
                                auc.DiscountValue = item.Quota;
                            }

                            Stock.Add(auc);

                        }
                        else if (conpon.UseType == 2)//折扣
                        {
                            //是否满足折扣劵 
                            if (conpon.WithUseAmount <= orderLog.DiscountMoney)
                            {

                                // Built the same way as the UseType 1 entry above.
                                WxConponInfoDto auc = new WxConponInfoDto();
                                auc.InjectFrom(conpon);
                                auc.StartTime = item.StartTime;
                                auc.EndTime = item.EndTime;
                                //发送券记录ID
                                auc.ConponSendId = item.Id;
                                auc.ConponCode = item.ConponCode;
                                if (conpon.DiscountWay == (int)ConponDiscount.CONPON)
                                {
                                    auc.DiscountValue = item.Quota;
                                }
                                Stock.Add(auc);

                            }
                        }

                    }
                }
                #endregion

            }

            return Stock;
        }
        /// <summary>
        /// 获取个人优惠卷
        /// </summary>
        /// <param name="memId"></param>
        /// <param name="mode">1:正常，2：已使用，3：已过期</param>
        /// <returns></returns>
        public List<WxConponInfoDto> GetConponLogByMemId(string memId, byte mode)
        {
            string whereSql = "";
            // memId is escaped with MySqlHelper.EscapeString before it is placed inside a quoted
            // SQL literal.
            string safeMemId = memId == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(memId);

            // mode is compared with MemberConponEnum values; any other value leaves whereSql
            // empty, and the method returns null.
            switch (mode)
            {
                case (byte)MemberConponEnum.NOT_USED:
                    // The send log's Id and Quota are aliased to ConponSendId and SendQuota, so
                    // they stay separate from the Id and Quota columns that c.* brings from the
                    // coupon definition.
                    whereSql = string.Format(@"SELECT s.`Id` AS ConponSendId , s.State ,s.Quota AS SendQuota ,s.StartTime,s.EndTime,c.*    FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE s.state = 0 AND c.IsDelete =0 AND c.CompID = '{0}' AND c.ShopID = '{1}' AND s.`MemID` ='{2}' AND s.EndTime >={3} and s.IsTransferred = 0"
                    , _WorkContext.CompID, _WorkContext.ShopID, safeMemId, DateTime.Now.ToShortValue());
                    break;
                case (byte)MemberConponEnum.USED:
                    // Used coupons (state 1) are returned whatever their EndTime.
                    whereSql = string.Format(@"SELECT s.`Id` AS ConponSendId , s.State ,s.Quota AS SendQuota,s.StartTime,s.EndTime ,c.*   FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE s.state = 1 AND c.IsDelete =0 AND c.CompID = '{0}' AND c.ShopID = '{1}' AND s.`MemID` ='{2}' and s.IsTransferred = 0"
                   , _WorkContext.CompID, _WorkContext.ShopID, safeMemId); break;
                case (byte)MemberConponEnum.EXPIRE:
                      // Expired means still unused (state 0) with EndTime before today. Like
                      // GetUsableCoupon, this compares against ToShortValue, the form of the stored
                      // EndTime, so a coupon stays valid through its last day.
                      whereSql = string.Format(@"SELECT s.`Id` AS ConponSendId , s.State ,s.Quota  AS SendQuota ,s.StartTime,s.EndTime,c.*    FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` WHERE s.state = 0 AND c.IsDelete =0 AND c.CompID = '{0}' AND c.ShopID = '{1}' AND s.`MemID` ='{2}' AND s.EndTime <{3} and s.IsTransferred = 0"
                    , _WorkContext.CompID, _WorkContext.ShopID, safeMemId, DateTime.Now.ToShortValue());
                    break;
                default:
                    break;
            }
            if (!string.IsNullOrWhiteSpace(whereSql))
            {
                // The query runs on the read connection string, and Dapper maps the result columns
                // by name onto WxConponInfoDto.
                MySqlDapperRepository dapperRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
                return dapperRepository.Get<WxConponInfoDto>(whereSql);
            }
            return null;

        }


        /// <summary>
        /// Returns one issued coupon of the current company and shop combined with its coupon
        /// definition, or null if the issued coupon does not exist or has been transferred.
        /// </summary>
        public MyConponViewDto MyCouponDetail(string couponSendId)
        {
            var conponSendLogModel = _ConponSendLogRepository.Find(x => x.Id == couponSendId
                                                                       && x.CompID == _WorkContext.CompID
                                                                       && x.ShopID == _WorkContext.ShopID && x.IsTransferred == 0);
            if (conponSendLogModel != null)
            {
                // The definition is looked up by the issued coupon's ConponID, in the same company
                // and shop.
                var conponInfoModel = _ConponInfoRepository.Find(x => x.Id == conponSendLogModel.ConponID
                                                                      && x.CompID == _WorkContext.CompID
                                                                      && x.ShopID == _WorkContext.ShopID);
                // Title, category, valid type and message come from the definition. Code, state,
                // quota, creation time and start and end dates come from the issued record, so
                // they reflect what this member actually received.
                return new MyConponViewDto()
                {
                    Title = conponInfoModel.Title,
                    ConponId = conponInfoModel.Id,
                    Category = conponInfoModel.Category,
                    ConponSendId = conponSendLogModel.Id,
                    ConponCode = conponSendLogModel.ConponCode,
                    State = conponSendLogModel.State,
                    ValidType = conponInfoModel.ValidType,
                    Message = conponInfoModel.Message,
                    IsTicket = conponSendLogModel.IsCardTicket,
                    Quota= conponSendLogModel.Quota,
                    CreateTime=conponSendLogModel.CreateTime,
                    StartTime = conponSendLogModel.StartTime,
                    EndTime = conponSendLogModel.EndTime
                };

            }
            // Reached when no matching send log exists, including when it has been transferred.
            return null;
        }
    }
}
