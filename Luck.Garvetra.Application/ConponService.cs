/*
 * Manages the coupon definitions of the company in _WorkContext and the coupons issued from them
 * to members. Listing methods join issued rows from the send-log repository with their
 * definitions. They then drop entries through the goods, date (CheckLimitDateTime) and shop rules,
 * and FormatConponItem turns a definition or an issued copy into display text. Create, Update and
 * Delete validate and persist definitions and keep a cache list named
 * SendConponMQ:{CompCode}:{coupon Id} holding one number, the count still issuable. The receive
 * paths pop that number, push it back decremented, stage the send log, counters and account
 * changes, and persist them with a single _UnitOfWork.Commit, pushing the popped value back when
 * the commit fails.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.TuyaIoT;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service over the shared ServiceBase unit of work. Every repository below is built on the
    /// same write and read contexts. Changes staged through several of them in one method are
    /// persisted together by that method's single _UnitOfWork.Commit call, whose boolean result
    /// becomes the status of the returned ToResultJson.
    /// </summary>
    public class ConponService : ServiceBase
    {
        private readonly IConponInfoRepository _ConponInfoRepository;
        private readonly IWxCardTicketRepository _wx_card_ticketRepository;
        private readonly IConponUseLogRepository _ConponUseLogRepository;
        private readonly IConponSendLogRepository _ConponSendLogRepository;
        private readonly IMemberAccountRepository _MemberAccountRepository;
        private readonly IMoneyLogRepository _MoneyLogRepository;
        private readonly IPointLogRepository _PointLogRepository;
        private readonly IMemCardRepository _MemCardRepository;
        private readonly IActivityRepository _ActivityRepository;
        private readonly IMpSignLogConponRepository _MpSignLogConponRepository;
        private readonly IMpSignRuleRepository _MpSignRuleRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IMemberLevelRepository _MemberLevelRepository;
        private readonly IOrderPaymentRepository _OrderPaymentRepository;
        private readonly ITopUpOrderRepository _TopUpOrderRepository;
        private readonly IOrderTaskQueueRepository _OrderTaskQueueRepository;

        /// <summary>
        /// Raw-SQL helpers for MySQL: the first uses the read connection string, the second the
        /// write one. Delete runs its UPDATE of issued coupons through the write helper, so that
        /// statement goes through its own connection rather than through the unit of work.
        /// </summary>
        GarvetraDapperHelper _GarvetraDapperHelper;
        GarvetraDapperHelper _GarvetraDapperHelperWrite;

        /// <summary>
        /// The constructor only wires repositories and helpers. All company, shop and user scoping
        /// comes from the _WorkContext passed in, which the methods read again on each call, so one
        /// instance belongs to one request context.
        /// </summary>
        public ConponService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._wx_card_ticketRepository = new WxCardTicketRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ConponUseLogRepository = new ConponUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperHelperWrite = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            _ActivityRepository = new ActivityRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignLogConponRepository = new MpSignLogConponRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignRuleRepository = new MpSignRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TopUpOrderRepository = new TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderTaskQueueRepository = new OrderTaskQueueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 微信会员获取可用优惠券列表
        /// </summary>
        /// <returns></returns>
        public List<MyConponDto> MyAllowConpon(string memId, string shopId, int ordertype)
        {
            // Returns one entry per issued coupon (send-log row), not per definition, so a member
            // holding two copies of the same coupon gets two entries with different Id and
            // ConponCode. An entry is kept only if its definition is still undeleted, passes the
            // order-type goods rule and passes CheckLimitDateTime; the shop rules below only set
            // AllowShop.
            List<MyConponDto> conponlist = new List<MyConponDto>();
            // tempDatetime is today as a yyyyMMdd number, the same form as StartTime and EndTime
            // on send logs. The range test below is therefore a plain numeric compare with both
            // ends inclusive: a coupon whose EndTime equals today is still listed.
            var tempDatetime = DateTimeExtension.ToShortValue(DateTime.Now);

            // Issued rows must belong to this member and company, be in state 0 or 2, have
            // Category 1 or 2, cover today and not be transferred. Passing memId "0" selects rows
            // stored with MemID "0", which the loop marks as anonymous.
            var sendLogs = _ConponSendLogRepository.Get(x => x.MemID == memId && (x.State == 0 || x.State == 2) && x.StartTime <= tempDatetime
                            && x.EndTime >= tempDatetime && x.CompID == _WorkContext.CompID && (x.Category == 1 || x.Category == 2) && x.IsTransferred == 0);
            // Coupon ids are de-duplicated before the lookup. GetAll(false) already excludes
            // deleted definitions, so an issued row whose definition was deleted finds no match in
            // the loop and is dropped.
            var ids_con = sendLogs.Select(p => p.ConponID).Distinct().ToList();
            var conponList = GetAll(false).Where(p => ids_con.Contains(p.Id)).ToList();

            // For order types 1 and 21 only definitions with LimitGoodsWay 1 remain. Issued rows
            // under any other goods rule lose their definition here and are skipped by the null
            // check in the loop.
            if (ordertype == 1 || ordertype == 21)
            {
                conponList = conponList.Where(p => p.LimitGoodsWay == 1).ToList();
            }

            foreach (var item in sendLogs)
            {
                var conpon = conponList.FirstOrDefault(x => x.Id == item.ConponID);
                // conpon is null when the definition was filtered out above. CheckLimitDateTime is
                // evaluated per issued row, so it runs once for every copy of the same coupon and
                // parses the same JSON each time.
                if (conpon != null && CheckLimitDateTime(conpon.LimitDateTimeWay, conpon.LimitDateTime))
                {
                    // Validity dates in the DTO come from the issued row, not from the definition,
                    // because the receive methods fix each copy's window at the moment it is
                    // received.
                    var model = new MyConponDto
                    {
                        Category = conpon.Category,
                        ConponCode = item.ConponCode,
                        Id = item.Id,
                        ConponID = item.ConponID,
                        LimitGoods = conpon.LimitGoods,
                        LimitGoodsWay = conpon.LimitGoodsWay,
                        Quota = item.Quota,
                        State = item.State,
                        Title = conpon.Title,
                        UseType = conpon.UseType,
                        WithUseAmount = conpon.WithUseAmount,
                        AllowShop = (byte)0,
                        ValidType = conpon.ValidType,
                        ValidStartTime = item.StartTime,
                        ValidEndTime = item.EndTime,
                        IsAnonymous = 0
                    };
                    if (item.MemID == "0")
                    {
                        model.IsAnonymous = 1;
                    }

                    // The DTO is added before its AllowShop is decided; since it is a reference,
                    // the switch below still changes the listed object. No branch removes it, so
                    // every row reaching this point is returned, with AllowShop 0 or 1.
                    conponlist.Add(model);

                    // LimitShopWay values other than 1, 2 or 3 leave AllowShop at 0. In cases 2
                    // and 3 the shopId argument is only tested for blank; membership is tested
                    // against _WorkContext.ShopID, not against shopId.
                    switch (conpon.LimitShopWay)
                    {
                        case 1://全部门店可用
                            model.AllowShop = (byte)1;
                            break;
                        case 2://指定门店可用
                            {
                                #region 商品[指定门店可用]

                                //下单门店不为空时，指定优惠券门店不为空，根据指定门店判断，否则为优惠券不可用
                                if (!string.IsNullOrWhiteSpace(shopId))
                                {
                                    // Case 2: a blank shopId or a blank LimitShop leaves AllowShop
                                    // 0. LimitShop is a comma list with empty entries dropped, so
                                    // "s1,,s2," yields s1 and s2. With ShopID s2 the flag becomes
                                    // 1; with any other ShopID it stays 0.
                                    if (!string.IsNullOrWhiteSpace(conpon.LimitShop))
                                    {
                                        var limitShops = new List<string>(conpon.LimitShop.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                                        if (!limitShops.Contains(_WorkContext.ShopID))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            model.AllowShop = (byte)1;
                                        }
                                    }
                                    else
                                    {
                                        model.AllowShop = (byte)0;
                                    }
                                }

                                #endregion
                            }
                            break;
                        case 3://指定门店不可用
                            {
                                //下单门店不为空时，指定优惠券门店不为空，根据指定门店判断，如果不在指定门店不可用列表中，则设定为门店可用
                                if (!string.IsNullOrWhiteSpace(shopId))
                                {
                                    // Case 3 inverts the list: with a non-blank shopId, a blank
                                    // LimitShop or a ShopID absent from it sets AllowShop 1, while
                                    // a listed ShopID keeps 0. A blank shopId leaves 0 in both
                                    // cases 2 and 3.
                                    if (!string.IsNullOrWhiteSpace(conpon.LimitShop))
                                    {
                                        var limitShops = new List<string>(conpon.LimitShop.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                                        if (!limitShops.Contains(_WorkContext.ShopID))
                                        {
                                            model.AllowShop = (byte)1;
                                        }
                                    }
                                    else
                                    {
                                        model.AllowShop = (byte)1;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            return conponlist;
        }
        /// <summary>
        /// Repeats the query, the order-type filter and the CheckLimitDateTime test of
        /// MyAllowConpon but skips the shop switch. The count therefore includes entries that
        /// MyAllowConpon would return with AllowShop 0, and shopId is not read at all. The list
        /// exists only so its Count can be returned.
        /// </summary>
        public int MyAllowConponCount(string memId, string shopId, int ordertype)
        {
            List<MyConponDto> conponlist = new List<MyConponDto>();
            var tempDatetime = DateTimeExtension.ToShortValue(DateTime.Now);

            var sendLogs = _ConponSendLogRepository.Get(x => x.MemID == memId && (x.State == 0 || x.State == 2) && x.StartTime <= tempDatetime
                            && x.EndTime >= tempDatetime && x.CompID == _WorkContext.CompID && (x.Category == 1 || x.Category == 2) && x.IsTransferred == 0);
            var ids_con = sendLogs.Select(p => p.ConponID).Distinct().ToList();
            var conponList = GetAll(false).Where(p => ids_con.Contains(p.Id)).ToList();

            if (ordertype == 1 || ordertype == 21)
            {
                conponList = conponList.Where(p => p.LimitGoodsWay == 1).ToList();
            }

            foreach (var item in sendLogs)
            {
                var conpon = conponList.FirstOrDefault(x => x.Id == item.ConponID);
                if (conpon != null && CheckLimitDateTime(conpon.LimitDateTimeWay, conpon.LimitDateTime))
                {
                    var model = new MyConponDto
                    {
                        Category = conpon.Category,
                        ConponCode = item.ConponCode,
                        Id = item.Id,
                        ConponID = item.ConponID,
                        LimitGoods = conpon.LimitGoods,
                        LimitGoodsWay = conpon.LimitGoodsWay,
                        Quota = item.Quota,
                        State = item.State,
                        Title = conpon.Title,
                        UseType = conpon.UseType,
                        WithUseAmount = conpon.WithUseAmount,
                        AllowShop = (byte)0,
                        ValidType = conpon.ValidType,
                        ValidStartTime = item.StartTime,
                        ValidEndTime = item.EndTime,
                        IsAnonymous = 0
                    };
                    if (item.MemID == "0")
                    {
                        model.IsAnonymous = 1;
                    }

                    conponlist.Add(model);
                }
            }
            return conponlist.Count;
        }
        /// <summary>
        /// 检查时间限制-优惠券，true 可使用，false 不可使用
        /// </summary>
        /// <param name="LimitDateTimeWay"></param>
        /// <param name="LimitDateTime"></param>
        /// <returns></returns>
        public bool CheckLimitDateTime(int LimitDateTimeWay, string LimitDateTime)
        {
            // Returns true when no rule of the definition blocks today. Only LimitDateTimeWay 1
            // has rules: LimitDateTime is a JSON array of ConponLimitDateTimeDto, each naming a
            // period in which the coupon may not be used, and the first rule that covers today
            // returns false. Any other way returns true without parsing, while way 1 with a blank
            // LimitDateTime returns false.
            long curr = DateTimeExtension.ToShortValue(DateTime.Now);//yyyyMMdd
            bool state_bl = true;

            if (LimitDateTimeWay == 1)
            {
                if (!string.IsNullOrWhiteSpace(LimitDateTime))
                {
                    // A malformed JSON string makes DeserializeObject throw, and the exception
                    // reaches every list method above that calls this one.
                    var list = JsonConvert.DeserializeObject<List<ConponLimitDateTimeDto>>(LimitDateTime);
                    foreach (var item in list)
                    {
                        // Entries with a blank LimitTime, or with a LimitType other than 1, 2 or
                        // 3, are passed over and never block.
                        if (!string.IsNullOrWhiteSpace(item.LimitTime))
                        {
                            if (item.LimitType == 1)
                            {
                                // LimitType 1 is a range written as start至end. Spaces and hyphens
                                // are stripped so each side becomes a yyyyMMdd number comparable
                                // with curr, and today is blocked when start <= curr <= end, both
                                // ends inclusive. A value without the 至 separator makes index [1]
                                // throw, and non-digits left after stripping make long.Parse
                                // throw.
                                var start = item.LimitTime.Split('至')[0].Replace(" ", "").Replace("-", "");
                                var end = item.LimitTime.Split('至')[1].Replace(" ", "").Replace("-", "");
                                if (long.Parse(start) > curr || long.Parse(end) < curr)
                                {
                                    continue;//可用
                                }
                                else
                                {
                                    state_bl = false;//不可用
                                    break;
                                }
                            }
                            else if (item.LimitType == 2)
                            {
                                // LimitType 2 lists weekdays by DayOfWeek number, Sunday 0 to
                                // Saturday 6, so LimitTime "0,6" blocks Saturdays and Sundays.
                                // Entries are compared as exact strings: "0, 6" would never match
                                // Saturday because of the space.
                                var weekDay = (int)DateTime.Now.DayOfWeek;
                                var days = item.LimitTime.Split(',').ToArray();

                                if (!days.Any(p => p == weekDay.ToString()))
                                {
                                    continue;//可用
                                }
                                else
                                {
                                    state_bl = false;
                                    break;//不可用
                                }
                            }
                            else if (item.LimitType == 3)
                            {
                                // LimitType 3 lists days of the month as plain numbers: "1,15"
                                // blocks the 1st and the 15th. The match is exact text against
                                // Day.ToString(), so "01" never matches the 1st.
                                var mDay = DateTime.Now.Day;
                                var days = item.LimitTime.Split(',').ToArray();

                                if (days.Any(p => p == mDay.ToString()))
                                {
                                    state_bl = false;
                                    break;//不可用
                                }
                            }
                        }
                    }
                }
                else
                {
                    state_bl = false;
                }
            }

            return state_bl;
        }

        /// <summary>
        /// 获取所有允许使用的油品优惠券
        /// </summary>
        /// <returns></returns>
        public List<MyConponDto> GetMyOilsConpon(string memId, string shopId)
        {
            // Same shape as MyAllowConpon, with two differences. The query keeps only
            // ConponCategoryEnum.油品优惠券 rows instead of categories 1 and 2. There is neither an
            // order-type goods filter nor an anonymous flag, so IsAnonymous keeps its default.
            // AllowShop is worked out by the same switch.
            List<MyConponDto> conponlist = new List<MyConponDto>();
            var tempDatetime = DateTimeExtension.ToShortValue(DateTime.Now);

            var sendLogs = _ConponSendLogRepository.Get(x => x.MemID == memId && (x.State == 0 || x.State == 2) && x.StartTime <= tempDatetime
                             && x.EndTime >= tempDatetime && x.CompID == _WorkContext.CompID && x.Category == (int)ConponCategoryEnum.油品优惠券 && x.IsTransferred == 0);
            var ids_con = sendLogs.Select(p => p.ConponID).Distinct().ToList();
            var conponList = GetAll(false).Where(p => ids_con.Contains(p.Id)).ToList();

            foreach (var item in sendLogs)
            {
                var conpon = conponList.FirstOrDefault(x => x.Id == item.ConponID);
                if (conpon != null && CheckLimitDateTime(conpon.LimitDateTimeWay, conpon.LimitDateTime))
                {
                    var model = new MyConponDto
                    {
                        Category = conpon.Category,
                        ConponCode = item.ConponCode,
                        Id = item.Id,
                        ConponID = item.ConponID,
                        LimitGoods = conpon.LimitGoods,
                        LimitGoodsWay = conpon.LimitGoodsWay,
                        Quota = item.Quota,
                        State = item.State,
                        Title = conpon.Title,
                        UseType = conpon.UseType,
                        WithUseAmount = conpon.WithUseAmount,
                        AllowShop = (byte)0,
                        ValidType = conpon.ValidType,
                        ValidStartTime = item.StartTime,
                        ValidEndTime = item.EndTime
                    };

                    conponlist.Add(model);

                    switch (conpon.LimitShopWay)
                    {
                        case 1://全部门店可用
                            model.AllowShop = (byte)1;
                            break;
                        case 2://指定门店可用
                            {
                                #region 商品[指定门店可用]

                                //下单门店不为空时，指定优惠券门店不为空，根据指定门店判断，否则为优惠券不可用
                                if (!string.IsNullOrWhiteSpace(shopId))
                                {
                                    if (!string.IsNullOrWhiteSpace(conpon.LimitShop))
                                    {
                                        var limitShops = new List<string>(conpon.LimitShop.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                                        if (!limitShops.Contains(_WorkContext.ShopID))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            model.AllowShop = (byte)1;
                                        }
                                    }
                                    else
                                    {
                                        model.AllowShop = (byte)0;
                                    }
                                }

                                #endregion 
                            }
                            break;
                        case 3://指定门店不可用
                            {
                                //下单门店不为空时，指定优惠券门店不为空，根据指定门店判断，如果不在指定门店不可用列表中，则设定为门店可用
                                if (!string.IsNullOrWhiteSpace(shopId))
                                {
                                    if (!string.IsNullOrWhiteSpace(conpon.LimitShop))
                                    {
                                        var limitShops = new List<string>(conpon.LimitShop.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                                        if (!limitShops.Contains(_WorkContext.ShopID))
                                        {
                                            model.AllowShop = (byte)1;
                                        }
                                    }
                                    else
                                    {
                                        model.AllowShop = (byte)1;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            return conponlist;
        }
        /// <summary>
        /// 获取当前商品下可用优惠券
        /// </summary>
        /// <param name="orderGoods"></param>
        /// <returns></returns>
        public List<Luck.Garvetra.DTO.ConponDto> AllowConpon(List<string> orderGoods, string shopId)
        {
            // Works on coupon definitions, not issued coupons: it answers which coupons could
            // apply to an order with these goods codes in this shop. Definitions pass three
            // filters in turn, namely date rules, shop rules and goods rules, and the survivors
            // are copied into ConponDto.
            var resultList = GetAll(false).ToList();

            List<ConponInfo> shopConponList = new List<ConponInfo>();
            List<ConponInfo> conpons = new List<ConponInfo>();

            #region 优惠券[时间限制]
            foreach (var item in resultList)
            {
                //状态
                var state_bl = CheckLimitDateTime(item.LimitDateTimeWay, item.LimitDateTime);
                // Shop rules here exclude rather than flag. Way 1 always passes, but ways 2 and 3
                // need a non-blank shopId and a non-blank LimitShop, so a way 3 coupon with an
                // empty exclusion list is dropped here although MyAllowConpon marks the same case
                // usable. As there, membership is tested with _WorkContext.ShopID.
                if (state_bl)
                {
                    #region 优惠券[门店限制]
                    //全部门店可用
                    if (item.LimitShopWay == 1)
                    {
                        shopConponList.Add(item);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(shopId))
                        {
                            //优惠券指定门店可用
                            if (item.LimitShopWay == 2 && !string.IsNullOrWhiteSpace(item.LimitShop))
                            {
                                if (new List<string>(item.LimitShop.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)).Contains(_WorkContext.ShopID))
                                {
                                    shopConponList.Add(item);
                                }
                            }

                            //优惠券商品指定门店不可用
                            if (item.LimitShopWay == 3 && !string.IsNullOrWhiteSpace(item.LimitShop))
                            {
                                if (!new List<string>(item.LimitShop.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)).Contains(_WorkContext.ShopID))
                                {
                                    shopConponList.Add(item);
                                }
                            }
                        }
                    }
                    #endregion 
                }
            }
            #endregion

            #region 优惠券[商品限制]
            if (shopConponList != null)
            {
                //优惠券商品全部可用
                foreach (var item in shopConponList)
                {
                    // Goods rules compare LimitGoods with orderGoods. Example: with LimitGoods
                    // "g1,g2" and orderGoods ["g2","g3"], way 2 keeps the coupon because g2 is in
                    // the order, and way 3 drops it for the same reason. A way 2 or 3 coupon with
                    // a blank LimitGoods, or any other way value, is dropped.
                    if (item.LimitGoodsWay == 1)
                    {
                        conpons.Add(item);
                    }
                    else
                    {
                        if (item.LimitGoodsWay == 2 && !string.IsNullOrWhiteSpace(item.LimitGoods))
                        {
                            //优惠券指定商品可用
                            var list = new List<string>(item.LimitGoods.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                            if (list.Any(x => orderGoods.Contains(x)))
                            {
                                conpons.Add(item);
                            }
                        }

                        if (item.LimitGoodsWay == 3 && !string.IsNullOrWhiteSpace(item.LimitGoods))
                        {
                            //优惠券指定商品不可用
                            var list = new List<string>(item.LimitGoods.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                            if (!(list.Any(x => orderGoods.Contains(x))))
                            {
                                conpons.Add(item);
                            }
                        }
                    }
                }
            }
            #endregion

            // Clearing the intermediate list does not affect conpons, which holds its own
            // references to the kept definitions.
            shopConponList.Clear();

            //优惠业务关系
            List<ConponDto> lisConponDtos = new List<ConponDto>();
            if (conpons != null)
            {
                foreach (var item in conpons)
                {
                    ConponDto dto = new ConponDto();
                    // InjectFrom copies properties with matching names and types from the entity
                    // onto the DTO, so every property the DTO shares with ConponInfo is filled
                    // without being listed here.
                    dto.InjectFrom(item);
                    lisConponDtos.Add(dto);
                }
            }
            return lisConponDtos;
        }
        /// <summary>
        /// 创建优惠券
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Create(ConponInputDto inputDto)
        {
            // Validation runs before anything is written, in this order: gift goods for
            // ConponCategoryEnum.折扣商品 (error 140107), else the goods list (140106), then shops
            // (140102), then member levels (140108). A failing step returns at once. In the goods
            // list any unresolvable or deleted code is dropped silently. Shops and member levels
            // behave the same way when several codes are given, and the call fails only when
            // nothing is left.
            GoodsInfoService goodsInfoService = new GoodsInfoService(_WorkContext);
            OilsService oilsService = new OilsService();

            // For the gift category the goods-list check is skipped entirely because the else-if
            // below is not reached. DiscountGoodsCode must name goods found by GetByID; this path
            // does not look at their IsDelete flag.
            if (inputDto.Category == (int)ConponCategoryEnum.折扣商品)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.DiscountGoodsCode))
                {
                    var discountGoods = goodsInfoService.GetByID(inputDto.DiscountGoodsCode);
                    if (discountGoods == null)
                    {
                        return new ToResultJson(0, "140107");//选择礼品不存在
                    }
                }
                else
                {
                    return new ToResultJson(0, "140107");//选择礼品不存在
                }
            }
            else if (inputDto.LimitGoodsWay == (int)LimitGoodsWayEnum.指定商品可用 || inputDto.LimitGoodsWay == (int)LimitGoodsWayEnum.指定商品不可用)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.LimitGoods))
                {
                    // Each code is looked up as an oil through OilsService for oil coupons,
                    // otherwise as goods, and only found, undeleted codes are kept. Example:
                    // "a,b,c" with b deleted is stored as "a,c". If all three fail, the call
                    // returns 140106, with the oil-specific message for oil coupons.
                    string[] goodscodes = inputDto.LimitGoods.Split(',');

                    List<string> newGoodscodes = new List<string>();
                    foreach (var item in goodscodes)
                    {
                        if (inputDto.Category == (int)ConponCategoryEnum.油品优惠券)
                        {
                            var oilModel = oilsService.GetOilById(item);
                            if (oilModel != null && oilModel.IsDelete == (int)IsDeleteEnum.NotDeleted)
                            {
                                newGoodscodes.Add(item);
                            }
                        }
                        else
                        {
                            var goodsModel = goodsInfoService.GetByID(item);
                            if (goodsModel != null && goodsModel.IsDelete == (int)IsDeleteEnum.NotDeleted)
                            {
                                newGoodscodes.Add(item);
                            }
                        }
                    }
                    
                    if (newGoodscodes.Count == 0)
                    {
                        if (inputDto.Category == (int)ConponCategoryEnum.油品优惠券)
                        {
                            return new ToResultJson(0, "140106", "指定油品不可空");
                        }
                        else
                        {
                            return new ToResultJson(0, "140106");
                        }
                    }
                    else
                    {
                        inputDto.LimitGoods = newGoodscodes.Join(",");
                    }
                }
                else
                {
                    if (inputDto.Category == (int)ConponCategoryEnum.油品优惠券)
                    {
                        return new ToResultJson(0, "140106", "指定油品不可空");
                    }
                    else
                    {
                        return new ToResultJson(0, "140106");
                    }
                }
            }
           
            // Only LimitShopWay 指定门店可用 is checked here; a 指定门店不可用 list is stored as given. With a
            // single code the shop must exist and not be deleted, and LimitShop is left unchanged.
            // With several codes the bad ones are removed, and an empty result fails.
            if (inputDto.LimitShopWay == (int)LimitShopWayEnum.指定门店可用)
            {
                ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                if (string.IsNullOrWhiteSpace(inputDto.LimitShop))
                {
                    return new ToResultJson(0, "140102");//暂无可生效门店
                }
                string[] shopCodeArray = inputDto.LimitShop.Split(',');
                if (shopCodeArray.Length == 1)
                {
                    var shop = shopInfoService.GetByID(shopCodeArray[0]);
                    if (shop == null || shop.IsDelete == (int)IsDeleteEnum.Deleted)//?可能无数据
                    {
                        return new ToResultJson(0, "140102");//暂无可生效门店
                    }
                }
                else
                {

                    List<string> newShopCodeArray = new List<string>();

                    foreach (var item in shopCodeArray)
                    {
                        var shop = shopInfoService.GetByID(item);

                        if (shop != null && shop.IsDelete == (int)IsDeleteEnum.NotDeleted)
                        {
                            newShopCodeArray.Add(item);
                        }
                    }

                    if (newShopCodeArray.Count == 0)
                    {
                        return new ToResultJson(0, "140102");
                    }
                    else
                    {
                        inputDto.LimitShop = newShopCodeArray.Join(",");
                    }
                }
            }

            // LimitMemLevelWay 1 requires LimitMemLevel to name existing member levels, judged by
            // a non-blank Id on the returned level. The same single-versus-several rule as for
            // shops applies.
            if (inputDto.LimitMemLevelWay == 1)
            {
                MemberLevelService memberLevelService = new MemberLevelService(_WorkContext);
                if (string.IsNullOrWhiteSpace(inputDto.LimitMemLevel))
                {
                    return new ToResultJson(0, "140108");
                }
                string[] memberLevelCodeArray = inputDto.LimitMemLevel.Split(',');
                if (memberLevelCodeArray.Length == 1)
                {
                    var memberLevel = memberLevelService.GetLevelByID(memberLevelCodeArray[0]);
                    if (memberLevel == null || string.IsNullOrWhiteSpace(memberLevel.Id))
                    {
                        return new ToResultJson(0, "140108");
                    }
                }
                else
                {

                    List<string> newMemberLevelList = new List<string>();

                    foreach (var item in memberLevelCodeArray)
                    {
                        var memberLevel = memberLevelService.GetLevelByID(item);

                        if (memberLevel != null && !string.IsNullOrWhiteSpace(memberLevel.Id))
                        {
                            newMemberLevelList.Add(item);
                        }
                    }

                    if (newMemberLevelList.Count == 0)
                    {
                        return new ToResultJson(0, "140108");
                    }
                    else
                    {
                        inputDto.LimitMemLevel = newMemberLevelList.Join(",");
                    }
                }
            }

            ToResultJson msg = new ToResultJson();
            ConponInfo info = new ConponInfo();
            // ShopID is set to the caller's shop before InjectFrom, so the stored coupon records
            // the creating shop whatever the input holds. InjectFrom then copies every matching
            // input property onto the new entity.
            inputDto.ShopID = _WorkContext.ShopID;
            info.InjectFrom(inputDto);
            info.Id = IdWorker.Current.nextId();
            // The fresh IdWorker id is assigned after injection and overwrites any Id the input
            // carried. IsNeedUpdate is set to 1 here, as it is again in Update.
            info.IsNeedUpdate = 1;
            info.Create(_WorkContext.User);
            info.SetTenantId(_WorkContext.User);
            _ConponInfoRepository.Create(info);
            // The commit decides the outcome. CreateLog records the attempt with that status
            // whether it succeeded or not.
            msg.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, info, ActionsType.Add, I18n.T("优惠券管理"), "", (byte)msg.status);
            if (msg.status == 1)
            {
                //优惠券发送队列
                RemoveCacheList();
                // On success the cache list for this coupon gets one number, the full Quota, which
                // each receive method pops, decrements and pushes back. Example: Quota 100 gives
                // [100], and after the first member receives the list holds [99].
                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{info.Id}", info.Quota);
                return new ToResultJson(1, "000000");//保存成功
            }
            return new ToResultJson(0, "009902");//保存失败
        }
        /// <summary>
        /// 编辑优惠券
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Update(ConponInputDto inputDto)
        {
            // Unlike Create, the gift-goods check for ConponCategoryEnum.折扣商品 runs only when
            // LimitGoodsWay is one of the two specific-goods ways. It fails with 140106 rather
            // than 140107 and also rejects deleted gift goods. For other categories the goods list
            // is filtered exactly as in Create.
            if (inputDto.LimitGoodsWay == (int)LimitGoodsWayEnum.指定商品可用 || inputDto.LimitGoodsWay == (int)LimitGoodsWayEnum.指定商品不可用)
            {
                GoodsInfoService goodsInfoService = new GoodsInfoService(_WorkContext);
                OilsService oilsService = new OilsService();
                if (inputDto.Category == (int)ConponCategoryEnum.折扣商品)
                {
                    if (!string.IsNullOrWhiteSpace(inputDto.DiscountGoodsCode))
                    {
                        var discountGoods = goodsInfoService.GetByID(inputDto.DiscountGoodsCode);
                        if (discountGoods == null || discountGoods.IsDelete == (int)IsDeleteEnum.Deleted)//?可能无数据
                        {
                            return new ToResultJson(0, "140106");//选择礼品不存在
                        }
                    }
                    else
                    {
                        return new ToResultJson(0, "140106");//选择礼品不存在
                    }
                }
                else if (!string.IsNullOrWhiteSpace(inputDto.LimitGoods))
                {
                    string[] goodscodes = inputDto.LimitGoods.Split(',');

                    List<string> newGoodscodes = new List<string>();
                    foreach (var item in goodscodes)
                    {
                        if (inputDto.Category == (int)ConponCategoryEnum.油品优惠券)
                        {
                            var oilModel = oilsService.GetOilById(item);
                            if (oilModel != null && oilModel.IsDelete == (int)IsDeleteEnum.NotDeleted)
                            {
                                newGoodscodes.Add(item);
                            }
                        }
                        else
                        {
                            var goodsModel = goodsInfoService.GetByID(item);
                            if (goodsModel != null && goodsModel.IsDelete == (int)IsDeleteEnum.NotDeleted)
                            {
                                newGoodscodes.Add(item);
                            }
                        }
                    }

                    
                    if (newGoodscodes.Count == 0)
                    {
                        if (inputDto.Category == (int)ConponCategoryEnum.油品优惠券)
                        {
                            return new ToResultJson(0, "140106", "指定油品不可空");
                        }
                        else
                        {
                            return new ToResultJson(0, "140106");
                        }
                    }
                    else
                    {
                        inputDto.LimitGoods = newGoodscodes.Join(",");
                    }
                }
                else
                {
                    if (inputDto.Category == (int)ConponCategoryEnum.油品优惠券)
                    {
                        return new ToResultJson(0, "140106", "指定油品不可空");
                    }
                    else
                    {
                        return new ToResultJson(0, "140106");
                    }
                }
            }

            //指定门店
            if (inputDto.LimitShopWay == (int)LimitShopWayEnum.指定门店可用 || inputDto.LimitShopWay == (int)LimitShopWayEnum.指定门店不可用)
            {
                // Both specific-shop ways are validated here, whereas Create checks only the
                // allowed-shops way. For several codes the shop list is fetched once with GetAll
                // and searched in memory instead of one lookup per code.
                ShopInfoService shopInfoService = new ShopInfoService(_WorkContext);
                if (string.IsNullOrWhiteSpace(inputDto.LimitShop))
                {
                    return new ToResultJson(0, "140102");//暂无可生效门店
                }
                string[] shopCodeArray = inputDto.LimitShop.Split(',');
                if (shopCodeArray.Length == 1)
                {
                    var shop = shopInfoService.GetByID(shopCodeArray[0]);
                    if (shop == null || shop.IsDelete == (int)Data.Enums.IsDeleteEnum.Deleted)//?可能无数据
                    {
                        return new ToResultJson(0, "140102");//暂无可生效门店
                    }
                }
                else
                {
                    List<string> newShopCodeArray = new List<string>();
                    var shopAllList = shopInfoService.GetAll();
                    foreach (var item in shopCodeArray)
                    {
                        var shop = shopAllList.Find(p => p.Id == item);
                        if (shop != null && shop.IsDelete == (int)Data.Enums.IsDeleteEnum.NotDeleted)
                        {
                            newShopCodeArray.Add(item);
                        }
                    }

                    if (newShopCodeArray.Count == 0)
                    {
                        return new ToResultJson(0, "140102");
                    }
                    else
                    {
                        inputDto.LimitShop = newShopCodeArray.Join(",");
                    }
                }
            }

            //指定会员
            if (inputDto.LimitMemLevelWay == 1)
            {
                MemberLevelService memberLevelService = new MemberLevelService(_WorkContext);
                if (string.IsNullOrWhiteSpace(inputDto.LimitMemLevel))
                {
                    return new ToResultJson(0, "140108");
                }
                string[] memberLevelCodeArray = inputDto.LimitMemLevel.Split(',');
                if (memberLevelCodeArray.Length == 1)
                {
                    var memberLevel = memberLevelService.GetLevelByID(memberLevelCodeArray[0]);
                    if (memberLevel == null || string.IsNullOrWhiteSpace(memberLevel.Id))
                    {
                        return new ToResultJson(0, "140108");
                    }
                }
                else
                {

                    List<string> newMemberLevelList = new List<string>();

                    foreach (var item in memberLevelCodeArray)
                    {
                        var memberLevel = memberLevelService.GetLevelByID(item);

                        if (memberLevel != null && !string.IsNullOrWhiteSpace(memberLevel.Id))
                        {
                            newMemberLevelList.Add(item);
                        }
                    }

                    if (newMemberLevelList.Count == 0)
                    {
                        return new ToResultJson(0, "140108");
                    }
                    else
                    {
                        inputDto.LimitMemLevel = newMemberLevelList.Join(",");
                    }
                }
            }

            ToResultJson msg = new ToResultJson();
            // The existing row must belong to this company. GetByID does not filter on IsDelete,
            // so a deleted coupon can still be edited.
            var model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");//编辑数据错误，请重试
            }

            // The stored ShopID wins over whatever the caller sent, so editing never moves a
            // coupon to another shop.
            inputDto.ShopID = model.ShopID;
            string name = string.Empty;
            // name holds the old title only when the title changes. A non-empty name triggers the
            // renaming of this coupon's copies stored inside activities and inside the sign-in
            // rule below; an unchanged title skips that work.
            if (!model.Title.Equals(inputDto.Title))
            {
                name = model.Title;
            }

            // old is a snapshot taken before InjectFrom. It feeds CreateLog and restores
            // SendCount, UsedCount and IsDelete, so whatever the input DTO holds for those three
            // cannot overwrite the issued count, the used count or the deletion flag.
            var old = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            model.SendCount = old.SendCount;
            model.UsedCount = old.UsedCount;
            model.IsDelete = old.IsDelete;

            model.IsNeedUpdate = 1;
            _ConponInfoRepository.Update(model);

            if (!string.IsNullOrWhiteSpace(name))
            {
                // Activities are found by a substring match of the old title inside the GiveConpon
                // JSON, but inside each entry the renaming is keyed by coupon Id. An activity
                // matched only by a similar title is rewritten with the same content. Each list is
                // rebuilt keeping Id and Qty.
                var list = _ActivityRepository.Get(m => m.CompID == _WorkContext.CompID && m.GiveConpon.Contains(name), null, true);
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        List<ActivityGiveConponDto> conponListNew = new List<ActivityGiveConponDto>();
                        var conponList = JsonConvert.DeserializeObject<List<ActivityGiveConponDto>>(item.GiveConpon);
                        if (conponList != null && conponList.Count > 0)
                        {
                            foreach (var conponDto in conponList)
                            {
                                ActivityGiveConponDto giveConponDto = new ActivityGiveConponDto();
                                giveConponDto.Id = conponDto.Id;

                                if (conponDto.Id == model.Id)
                                {
                                    giveConponDto.Name = model.Title;
                                }
                                else
                                {
                                    giveConponDto.Name = conponDto.Name;
                                }

                                giveConponDto.Qty = conponDto.Qty;
                                conponListNew.Add(giveConponDto);
                            }

                            item.GiveConpon = JsonConvert.SerializeObject(conponListNew);
                            _ActivityRepository.Update(item);
                        }
                    }
                }

                // SingleOrDefault expects at most one sign rule per company and throws if there
                // are more. Each continuity rule is rebuilt with a null RewardPoint stored as 0
                // and with this coupon's entries renamed by Id.
                var ruleModel = _MpSignRuleRepository.Get(m => m.CompID == _WorkContext.CompID, null, true).SingleOrDefault();
                if (ruleModel != null && !string.IsNullOrWhiteSpace(ruleModel.ContinuitySignRule))
                {
                    List<ContinuitySignRuleDto> ruleDtos = new List<ContinuitySignRuleDto>();
                    var rulelist = JsonConvert.DeserializeObject<List<ContinuitySignRuleDto>>(ruleModel.ContinuitySignRule);
                    if (rulelist != null && rulelist.Count > 0)
                    {
                        foreach (var ruleitem in rulelist)
                        {
                            var add = new ContinuitySignRuleDto();
                            add.ContinuityDay = ruleitem.ContinuityDay;
                            add.RewardPoint = ruleitem.RewardPoint ?? 0;
                            add.ConponList = new List<ConponList>();
                            if (ruleitem.ConponList != null && ruleitem.ConponList.Count > 0)
                            {
                                foreach (var ruleConpon in ruleitem.ConponList)
                                {
                                    var newRule = new ConponList();
                                    newRule.Id = ruleConpon.Id;

                                    if (ruleConpon.Id == model.Id)
                                    {
                                        newRule.Name = model.Title;
                                    }
                                    else
                                    {
                                        newRule.Name = ruleConpon.Name;
                                    }

                                    newRule.Qty = ruleConpon.Qty;
                                    add.ConponList.Add(newRule);
                                }
                            }
                            ruleDtos.Add(add);
                        }

                        ruleModel.ContinuitySignRule = JsonConvert.SerializeObject(ruleDtos);
                        _MpSignRuleRepository.Update(ruleModel);
                    }
                }
            }
            // All staged changes are persisted by this one commit: the coupon and any activity or
            // sign-rule rewrite. Nothing below runs unless it succeeds.
            msg.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(old, model, ActionsType.Edit, I18n.T("优惠券管理"), "", (byte)msg.status);
            if (msg.status == 1)
            {
                RemoveCacheList();

                //清理优惠券发放的Redis队列
                new MpSignRuleService(_WorkContext).RemoveCacheList();
                new ActivityService(_WorkContext).RemoveCacheList();

                // The issuable count is rebuilt from scratch: the old list is deleted, and Quota
                // minus the number of non-transferred issued rows is pushed. Example: Quota 100
                // with 30 issued pushes 70. Lowering Quota to 20 with 30 issued pushes 0, so no
                // further coupon can be taken from the list.
                LuckCache.CacheInstance.KeyDelete($"SendConponMQ:{_WorkContext.CompCode}:{model.Id}");

                var sendCountTemp = 0;
                var sendLogList = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.ConponID == model.Id && p.IsTransferred == 0);
                if (sendLogList != null && sendLogList.Any())
                {
                    sendCountTemp = sendLogList.Count;
                }

                if (model.Quota > sendCountTemp)
                {
                    //计算优惠券发送量
                    int balance = model.Quota - sendCountTemp;
                    LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{model.Id}", balance);
                }
                else
                {
                    LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{model.Id}", 0);
                }

                return new ToResultJson(1, "000000");//编辑成功
            }
            return new ToResultJson(0, "009902");//编辑失败
        }
        /// <summary>
        /// 删除优惠券
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            #region 已发放优惠券失效
            // Issued copies in state 0 or 2 are moved to state 3 with a direct SQL UPDATE through
            // the write helper. This step runs first, before GetByID, and outside _UnitOfWork, so
            // it is applied independently of the existence check and of the later commit.
            ConponSendLogService conponSendLogService = new ConponSendLogService(_WorkContext);
            var conpons = conponSendLogService.GetAll().Where(m => m.ConponID == id).ToList();
            if (conpons != null && conpons.Count > 0)
            {
                var codeArray = conpons.Select(p => p.Id).ToList();
                // Dapper expands the Ids list into the IN clause, one parameter per id.
                var conponUpdateSql = "UPDATE tbl_conpon_send_log SET State=3 WHERE Id in @Ids AND State in(0,2)";
                _GarvetraDapperHelperWrite.Instance.Update(conponUpdateSql, new { Ids = codeArray });
            }

            #endregion

            ToResultJson msg = new ToResultJson();
            var model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");//删除数据错误，请重试
            }
            // The entity is marked through Remove and saved with Update. Listing methods that use
            // GetAll(false) read only rows with IsDelete 0.
            model.Remove(_WorkContext.User);
            _ConponInfoRepository.Update(model);
            msg.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Delete, I18n.T("优惠券管理"), "", (byte)msg.status);
            if (msg.status == 1)
            {
                RemoveCacheList();
                LuckCache.CacheInstance.KeyDelete($"SendConponMQ:{_WorkContext.CompCode}:{model.Id}");
                return new ToResultJson(1, "000000");//删除成功
            }
            return new ToResultJson(0, "009902");//删除失败
        }
        /// <summary>
        /// 获取优惠券--分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="Title"></param>
        /// <returns></returns>
        public List<ConponInputDto> GetByPaged(int page, int rows, out int total, string Title)
        {
            // Head-office callers, whose ShopID equals MShopID, see every undeleted company
            // coupon. Any other shop sees three kinds: coupons usable in all shops, coupons whose
            // LimitShop text contains its ShopID under the allowed-shops way, and coupons it
            // created. The containment is a substring test on the stored comma list.
            var list = GetAll();
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                list = list.Where(p => p.LimitShopWay == 1 || (p.LimitShopWay == 2 && p.LimitShop.Contains(_WorkContext.ShopID)) || p.ShopID == _WorkContext.ShopID);
            }
            if (string.IsNullOrWhiteSpace(Title))
            {
                list = list.OrderByDescending(m => m.CreateTime);
            }
            else
            {
                list = list.OrderByDescending(m => m.CreateTime).Where(p => p.Title.Contains(Title));
            }

            // total counts all matching rows before paging. page is 1-based: page 3 with rows 10
            // skips 20 rows and takes the next 10.
            total = list.Count();

            var wxCardTicketService = new WxCardTicketService(_WorkContext);
            // Fields not named in this projection, such as LimitMemLevel and LimitDateTime, are
            // left at their defaults in the returned DTOs.
            return list.Skip((page - 1) * rows).Take(rows).Select(m => new ConponInputDto
            {
                Id = m.Id,
                Title = m.Title,
                Category = m.Category,
                Quota = m.Quota,
                UseType = m.UseType,
                WithUseAmount = m.WithUseAmount,
                DiscountWay = m.DiscountWay,
                DiscountValue = m.DiscountValue,
                DiscountStartValue = m.DiscountStartValue,
                DiscountEndValue = m.DiscountEndValue,
                DiscountGoodsCode = m.DiscountGoodsCode,
                ValidType = m.ValidType,
                ValidStartTime = m.ValidStartTime,
                ValidEndTime = m.ValidEndTime,
                ValidDays = m.ValidDays,
                ReceiveMode = m.ReceiveMode,
                ReceiveCost = m.ReceiveCost,
                IsLimitReceiveTotal = m.IsLimitReceiveTotal,
                LimitReceiveTotal = m.LimitReceiveTotal,
                IsLimitUse = m.IsLimitUse,
                LimitUseDays = m.LimitUseDays,
                LimitUseCount = m.LimitUseCount,
                IsLimitReceive = m.IsLimitReceive,
                LimitReceiveDays = m.LimitReceiveDays,
                LimitReceiveCount = m.LimitReceiveCount,
                LimitGoodsWay = m.LimitGoodsWay,
                LimitGoods = m.LimitGoods,
                LimitShopWay = m.LimitShopWay,
                LimitShop = m.LimitShop,
                IsAllowWechatShow = m.IsAllowWechatShow,
                IsAllowManyTimesUse = m.IsAllowManyTimesUse,
                Message = m.Message,
                ShopID = m.ShopID
            }).ToList();
        }
        /// <summary>
        /// 获取优惠券--分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="Title"></param>
        /// <returns></returns>
        public List<ConponInputDto> GetConponByPaged(int page, int rows, out int total, string Title)
        {
            // Uses the same title filter and ordering as GetByPaged but no shop filter. Every
            // matching row is converted to a DTO in memory before Skip and Take pick the page, so
            // each call reads the full result. ShopID is not copied into these DTOs.
            var list = GetAll();
            if (string.IsNullOrWhiteSpace(Title))
            {
                list = list.OrderByDescending(m => m.CreateTime);
            }
            else
            {
                list = list.OrderByDescending(m => m.CreateTime).Where(p => p.Title.Contains(Title));
            }

            total = list.Count();

            var wxCardTicketService = new WxCardTicketService(_WorkContext);

            List<ConponInputDto> lisServerModelDtos = new List<ConponInputDto>();
            // The loop enumerates the query, which runs it once, and total above was obtained by a
            // separate Count call.
            foreach (var item in list)
            {
                ConponInputDto dto = new ConponInputDto(

                )
                {
                    Id = item.Id,
                    Title = item.Title,
                    Category = item.Category,
                    Quota = item.Quota,
                    UseType = item.UseType,
                    WithUseAmount = item.WithUseAmount,
                    DiscountWay = item.DiscountWay,
                    DiscountValue = item.DiscountValue,
                    DiscountStartValue = item.DiscountStartValue,
                    DiscountEndValue = item.DiscountEndValue,
                    DiscountGoodsCode = item.DiscountGoodsCode,
                    ValidType = item.ValidType,
                    ValidStartTime = item.ValidStartTime,
                    ValidEndTime = item.ValidEndTime,
                    ValidDays = item.ValidDays,
                    ReceiveMode = item.ReceiveMode,
                    ReceiveCost = item.ReceiveCost,
                    IsLimitReceiveTotal = item.IsLimitReceiveTotal,
                    LimitReceiveTotal = item.LimitReceiveTotal,
                    IsLimitUse = item.IsLimitUse,
                    LimitUseDays = item.LimitUseDays,
                    LimitUseCount = item.LimitUseCount,
                    IsLimitReceive = item.IsLimitReceive,
                    LimitReceiveDays = item.LimitReceiveDays,
                    LimitReceiveCount = item.LimitReceiveCount,
                    LimitGoodsWay = item.LimitGoodsWay,
                    LimitGoods = item.LimitGoods,
                    LimitShopWay = item.LimitShopWay,
                    LimitShop = item.LimitShop,
                    IsAllowWechatShow = item.IsAllowWechatShow,
                    IsAllowManyTimesUse = item.IsAllowManyTimesUse,
                    Message = item.Message
                };
                lisServerModelDtos.Add(dto);
            }


            return lisServerModelDtos.Skip((page - 1) * rows).Take(rows).ToList();
        }
        /// <summary>
        /// 获取优惠券--所有
        /// </summary>
        /// <returns></returns>
        public List<ConponInputDto> GetAllConpon()
        {
            // Restricts the list to the current shop's own coupons; the IsDelete and CompID
            // conditions repeat what GetAll() already applies. ToList runs the query before the
            // projection, so the mapping happens in memory.
            return GetAll().Where(m => m.IsDelete == 0 && m.CompID == _WorkContext.CompID && m.ShopID == _WorkContext.ShopID).ToList().Select(m => new ConponInputDto
            {
                Id = m.Id,
                Title = m.Title,
                Category = m.Category,
                Quota = m.Quota,
                UseType = m.UseType,
                WithUseAmount = m.WithUseAmount,
                DiscountWay = m.DiscountWay,
                DiscountValue = m.DiscountValue,
                DiscountStartValue = m.DiscountStartValue,
                DiscountEndValue = m.DiscountEndValue,
                DiscountGoodsCode = m.DiscountGoodsCode,
                ValidType = m.ValidType,
                ValidStartTime = m.ValidStartTime,
                ValidEndTime = m.ValidEndTime,
                ValidDays = m.ValidDays,
                ReceiveMode = m.ReceiveMode,
                ReceiveCost = m.ReceiveCost,
                IsLimitReceiveTotal = m.IsLimitReceiveTotal,
                LimitReceiveTotal = m.LimitReceiveTotal,
                IsLimitUse = m.IsLimitUse,
                LimitUseDays = m.LimitUseDays,
                LimitUseCount = m.LimitUseCount,
                IsLimitReceive = m.IsLimitReceive,
                LimitReceiveDays = m.LimitReceiveDays,
                LimitReceiveCount = m.LimitReceiveCount,
                LimitGoodsWay = m.LimitGoodsWay,
                LimitGoods = m.LimitGoods,
                LimitShopWay = m.LimitShopWay,
                LimitShop = m.LimitShop,
                IsAllowWechatShow = m.IsAllowWechatShow,
                IsAllowManyTimesUse = m.IsAllowManyTimesUse,
                Message = m.Message
            }).ToList();
        }
        /// <summary>
        /// 优惠券详情（领取页面）
        /// </summary>
        /// <param name="couponId"></param>
        /// <returns></returns>
        public Luck.Garvetra.DTO.WxConponInfoDto GetConponDetailById(string couponId)
        {
            // Returns an empty DTO, never null, when the id is unknown or belongs to another
            // company. Deleted coupons are not excluded here.
            var item = _ConponInfoRepository.Find(x => x.Id == couponId && x.CompID == _WorkContext.CompID);
            Luck.Garvetra.DTO.WxConponInfoDto model = new Luck.Garvetra.DTO.WxConponInfoDto();
            if (item != null)
            {
                model.InjectFrom(item);
            }

            return model;
        }
        /// <summary>
        /// 根据优惠券ID获取优惠券详情（小程序 - 
        /// </summary>
        /// <param name="couponId"></param>
        /// <returns></returns>
        public Luck.Garvetra.DTO.MPShopConponInfoDto FindShopConponDetailById(string couponId)
        {
            var info = _ConponInfoRepository.Find(x => x.Id == couponId && x.CompID == _WorkContext.CompID);
            Luck.Garvetra.DTO.MPShopConponInfoDto model = new Luck.Garvetra.DTO.MPShopConponInfoDto();
            if (info != null)
            {
                // The entity is copied into WxConponInfoDto so that FormatConponItem can be
                // reused. With isMy false that method describes random amounts as a range rather
                // than a single issued value.
                var infodto = new WxConponInfoDto();
                infodto.InjectFrom(info);
                var formatItem = FormatConponItem(infodto);

                model.Id = info.Id;
                model.Title = info.Title;
                model.Quota = info.Quota;
                model.Category = info.Category;
                model.ReceiveMode = info.ReceiveMode;
                model.DiscountWay = info.DiscountWay;
                model.DiscountValue = info.DiscountValue;
                model.DiscountStartValue = info.DiscountStartValue;
                model.DiscountEndValue = info.DiscountEndValue;
                model.DiscountGoodsCode = info.DiscountGoodsCode;
                model.ReceiveCost = info.ReceiveCost;
                model.ValidTime = formatItem.ValidInfo;
                model.DiscountRule = formatItem.Discount;
                model.LimitGoodsWay = formatItem.LimitGoodsWay;
                model.LimitShopWay = formatItem.LimitShopWay;
                model.LimitDateTimeWay = formatItem.LimitDateTimeWay;
                // AllowManyTimesUse joins two display texts with a semicolon: the one-time or
                // many-times text, then the usage-limit text.
                model.AllowManyTimesUse = formatItem.AllowManyTimesUse + ";" + formatItem.UseInfo;
                
                model.DiscountGoodsName = "";
                //折扣商品
                if (info.Category == (int)ConponCategoryEnum.折扣商品 && !string.IsNullOrWhiteSpace(info.DiscountGoodsCode))
                {
                    // For a gift coupon the gift's name is looked up among this company's
                    // undeleted goods and appended in brackets to the discount text. A missing or
                    // deleted gift leaves the name empty.
                    var shangpin = _GoodsInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == info.DiscountGoodsCode);
                    if (shangpin != null)
                    {
                        model.DiscountGoodsName = shangpin.GoodsName;
                        model.DiscountRule = model.DiscountRule + "[" + shangpin.GoodsName + "]";
                    }
                }
            }

            return model;
        }
        /// <summary>
        /// 根据优惠券领取ID获取优惠券详情（小程序 - 优惠券）
        /// </summary>
        /// <param name="couponId"></param>
        /// <returns></returns>
        public Luck.Garvetra.DTO.WxMyConponDto GetMyConponDetailById(string couponId, string memId)
        {
            WxMyConponDto model = new WxMyConponDto();
            // couponId here is the id of an issued row (send log), not of the definition. The row
            // must belong to memId and not be transferred; otherwise an empty DTO comes back.
            // OriginalQuota is shown as the issued amount and Quota as the remainder.
            var info = _ConponSendLogRepository.Find(x => x.Id == couponId && x.MemID == memId && x.IsTransferred == 0);
            if (info != null)
            {
                model.Id = info.Id;
                model.ConponCode = info.ConponCode;
                model.StartTime = info.StartTime;
                model.EndTime = info.EndTime;
                model.Quota = info.OriginalQuota;
                model.SurplusQuota = info.Quota;
                model.State = info.State;
                // The definition is looked up by id alone. When it is missing, the DTO keeps only
                // the issued row's values set above.
                var conpon = _ConponInfoRepository.Find(x => x.Id == info.ConponID);
                if (conpon != null)
                {
                    // A second service instance fetches the definition DTO through
                    // GetConponDetailById. The issued row's dates, state and amounts are then laid
                    // over it, so FormatConponItem describes this copy rather than the template.
                    ConponService conponService = new ConponService(_WorkContext);
                    var conponModel = conponService.GetConponDetailById(info.ConponID);
                    conponModel.StartTime = info.StartTime;
                    conponModel.EndTime = info.EndTime;
                    conponModel.State = info.State;
                    conponModel.DiscountValue = info.Quota;
                    conponModel.SendQuota = info.OriginalQuota;
                    conponModel.SurplusQuota = info.Quota;
                    // For a one-time coupon (IsAllowManyTimesUse 0), all three amounts are reset
                    // to OriginalQuota, so the text shows the issued value even when Quota differs
                    // from it.
                    if (conponModel.IsAllowManyTimesUse == 0)
                    {
                        conponModel.DiscountValue = info.OriginalQuota;
                        conponModel.SendQuota = info.OriginalQuota;
                        conponModel.SurplusQuota = info.OriginalQuota;
                    }
                    model.Title = conpon.Title;

                    // isMy true makes FormatConponItem show the issued validity window and the
                    // issued amount instead of the definition's range. It also rewrites
                    // DiscountValue on conponModel itself.
                    var formatItem = FormatConponItem(conponModel, true);

                    // Message joins four texts with commas: the discount, the goods rule, the shop
                    // rule and the usage limit.
                    model.Message = string.Format("{0},{1},{2},{3}", formatItem.Discount, formatItem.LimitGoodsWay,
                        formatItem.LimitShopWay, formatItem.UseInfo);
                    model.Category = conpon.Category;
                    model.DiscountRule = formatItem.Discount;
                    model.LimitGoodsWay = formatItem.LimitGoodsWay;
                    model.LimitShopWay = formatItem.LimitShopWay;
                    model.LimitDateTimeWay = formatItem.LimitDateTimeWay;
                    model.AllowManyTimesUse = formatItem.AllowManyTimesUse + ";" + formatItem.UseInfo;
                    model.IsTransfer = conpon.IsTransfer;
                    //折扣商品
                    if (conponModel.Category == (int)ConponCategoryEnum.折扣商品 && !string.IsNullOrWhiteSpace(conponModel.DiscountGoodsCode))
                    {
                        var shangpin = _GoodsInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == conponModel.DiscountGoodsCode);
                        if (shangpin != null)
                        {
                            model.DiscountGoodsName = shangpin.GoodsName;
                            model.DiscountRule = model.DiscountRule + "[" + shangpin.GoodsName + "]";
                        }
                    }
                    model.IsAllowManyTimesUse = conpon.IsAllowManyTimesUse;
                }
            }

            return model;
        }
        /// <summary>
        /// 格式化优惠券数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private WxConponViewItemDto FormatConponItem(WxConponInfoDto model, bool isMy = false)
        {
            // Builds display text for one coupon from a WxConponInfoDto: validity, discount, usage
            // and receive limits, goods and shop rules, date exclusions and one-time use. isMy
            // marks an issued copy, whose own window and amount are shown; otherwise definition
            // values are described. The method changes model.DiscountValue, which the caller sees
            // afterwards.
            WxConponViewItemDto item = new WxConponViewItemDto();
            item.ReceiveMode = model.ReceiveMode;

            item.Id = model.Id;
            item.Title = model.Title;
            item.ConponSendId = model.ConponSendId;
            item.ConponCode = model.ConponCode;
            item.State = model.State;
            item.SendCount = model.SendCount;
            item.Quota = model.Quota;
            item.DiscountWay = model.DiscountWay;
            item.DiscountStartValue = model.DiscountStartValue;
            item.DiscountEndValue = model.DiscountEndValue;

            // A ValidType other than 1 to 4 leaves ValidType and ValidInfo unset. For fixed dates,
            // ValidStartTime and ValidEndTime are yyyyMMdd numbers formatted by NumberToShortDate.
            switch (model.ValidType)
            {
                case 1://永久有效
                    item.ValidType = 1;
                    item.ValidInfo = I18n.T("永久有效");
                    break;
                case 2://固定日期
                    item.ValidType = 2;
                    item.ValidStartTime = model.ValidStartTime;
                    item.ValidEndTime = model.ValidEndTime;
                    item.ValidInfo = string.Format("{0} - {1}", model.ValidStartTime.ToString().NumberToShortDate(), model.ValidEndTime.ToString().NumberToShortDate());
                    break;
                case 3://领券当日起【开始】
                    item.ValidType = 3;
                    item.ValidInfo = string.Format(I18n.T("领券当日起 {0} 天有效"), model.ValidDays);
                    break;
                case 4://领券次日起【开始】
                    item.ValidType = 4;
                    item.ValidInfo = string.Format(I18n.T("领券次日起 {0} 天有效"), model.ValidDays);
                    break;
            }

            // For an issued copy, the template validity text is replaced by the copy's StartTime
            // and EndTime, except under ValidType 1, which keeps the permanent text.
            if (isMy)
            {
                if (model.ValidType != 1)
                {
                    string startTime = model.StartTime.ToString();
                    // DateTime.MinValue.ToShortValue(), which the receive methods store as
                    // StartTime for ValidType 1, becomes 10101 as a number because its leading
                    // zeros are lost. Padding it back to eight digits gives NumberToShortDate a
                    // full yyyyMMdd string.
                    if (startTime == "10101")
                        startTime = "00010101";
                    item.ValidInfo = String.Format("{0} - {1}",
                                        startTime.NumberToShortDate(),
                                        model.EndTime.ToString().NumberToShortDate());
                }
            }

            item.Discount = "";
            item.Category = model.Category;
            //包含券状态 或 已抵用状态[根据 抵用状态 查询 [可用券 或 不可用券]]
            if (isMy && model.State == 2)
            {
                // For an issued copy in state 2 of category 1 or 6, the remaining SurplusQuota is
                // shown, falling back to SendQuota when nothing is left. Example: SendQuota 10 and
                // SurplusQuota 4 show 4; SurplusQuota 0 shows 10.
                if (model.Category == 1 || model.Category == 6)
                {
                    model.DiscountValue = model.SurplusQuota > 0 ? model.SurplusQuota : model.SendQuota;
                }
            }
            else
            {
                // In every other case, state 1 shows SendQuota and any other state keeps
                // DiscountValue as supplied.
                model.DiscountValue = model.State == 1 ? model.SendQuota : model.DiscountValue;
            }

            // Categories 1 and 6 produce the same amount texts and category 2 the discount-rate
            // texts; categories 3 and 4 have their own texts, and any other category leaves
            // Discount empty. Amounts use the "0.##" format, so 5.50 shows as 5.5 and 5.00 as 5.
            // With DiscountWay 2 and isMy false, the range from DiscountStartValue to
            // DiscountEndValue is shown instead of one amount.
            switch (model.Category)
            {
                case 1:
                    if (model.UseType == 1)//无门槛
                    {
                        if (model.DiscountWay == 1)//固定金额
                        {
                            item.Discount = string.Format(I18n.T("无门槛减{0}元"), model.DiscountValue.ToString("0.##"));
                        }
                        else if (model.DiscountWay == 2)//随机金额
                        {
                            item.Discount = isMy ? string.Format(I18n.T("无门槛减{0}元"), model.DiscountValue.ToString("0.##")) : string.Format(I18n.T("无门槛随机减{0}至{1}元"), model.DiscountStartValue.ToString("0.##"), model.DiscountEndValue.ToString("0.##"));
                        }
                    }
                    else if (model.UseType == 2)//有门槛
                    {
                        if (model.DiscountWay == 1)//固定金额
                        {
                            item.Discount = string.Format(I18n.T("订单满{0}元减{1}元 "), model.WithUseAmount.ToString("0.##"), model.DiscountValue.ToString("0.##"));
                        }
                        else if (model.DiscountWay == 2)//随机金额
                        {
                            item.Discount = isMy ? string.Format(I18n.T("订单满{0}元减{1}元 "), model.WithUseAmount.ToString("0.##"), model.DiscountValue.ToString("0.##")) : string.Format(I18n.T("订单满{0}元随机减{1}至{2}元 "), model.WithUseAmount.ToString("0.##"), model.DiscountStartValue.ToString("0.##"), model.DiscountEndValue.ToString("0.##"));
                        }
                    }
                    break;
                case 2://折扣券
                    #region 折扣券
                    // Discount rates are stored as fractions and shown multiplied by ten:
                    // DiscountValue 0.85 becomes 8.5, and a random range from 0.7 to 0.9 becomes 7
                    // to 9. The item's start and end values are rounded to two places after
                    // scaling, and item.DiscountValue carries the scaled rate.
                    item.DiscountStartValue = Math.Round(item.DiscountStartValue * 10, 2);
                    item.DiscountEndValue = Math.Round(item.DiscountEndValue * 10, 2);
                    if (model.UseType == 1)//无门槛
                    {
                        if (model.DiscountWay == 1)//固定金额
                        {
                            item.Discount = string.Format(I18n.T("无门槛打{0}折"), (model.DiscountValue * 10).ToString("0.##"));
                            item.DiscountValue = model.DiscountValue * 10;
                        }
                        else if (model.DiscountWay == 2)//随机金额
                        {
                            item.Discount = isMy ? string.Format(I18n.T("无门槛打{0}折"), (model.DiscountValue * 10).ToString("0.##")) : string.Format(I18n.T("无门槛随机打{0}~{1}折"), item.DiscountStartValue.ToString("0.##"), item.DiscountEndValue.ToString("0.##"));
                            item.DiscountValue = model.DiscountValue * 10;
                        }
                    }
                    else if (model.UseType == 2)//有门槛
                    {
                        if (model.DiscountWay == 1)//固定金额
                        {
                            item.Discount = string.Format(I18n.T("订单满{0}元打{1}折"), model.WithUseAmount.ToString("0.##"), (model.DiscountValue * 10).ToString("0.##"));
                            item.DiscountValue = model.DiscountValue * 10;
                        }
                        else if (model.DiscountWay == 2)//随机金额
                        {
                            item.Discount = isMy ? string.Format(I18n.T("订单满{0}元打{1}折"), model.WithUseAmount.ToString("0.##"), (model.DiscountValue * 10).ToString("0.##")) : string.Format(I18n.T("订单满{0}元随机打{1}~{2}折"), model.WithUseAmount.ToString("0.##"), item.DiscountStartValue.ToString("0.##"), item.DiscountEndValue.ToString("0.##"));
                            item.DiscountValue = model.DiscountValue * 10;
                        }
                    }
                    break;
                #endregion 
                case 3:
                    item.Discount = I18n.T("指定礼品");
                    break;
                // Category 4 with UseType 1 shows one fixed text whatever DiscountWay is. With
                // UseType 2, DiscountWay 4 shows only the threshold, while 5 also shows
                // DiscountValue; other DiscountWay values leave Discount empty.
                case 4:
                    //运费
                    if (model.UseType == 1)//无门槛
                    {
                        item.Discount = I18n.T("无门槛");
                    }
                    else if (model.UseType == 2)//有门槛
                    {
                        if (model.DiscountWay == 4)//免运费
                        {
                            item.Discount = string.Format(I18n.T("订单满{0}元使用"), model.WithUseAmount.ToString("0.##"));
                        }
                        else if (model.DiscountWay == 5)//减运费
                        {
                            item.Discount = string.Format(I18n.T("订单满{0}元减 {1} 运费"), model.WithUseAmount.ToString("0.##"), model.DiscountValue.ToString("0.##"));
                        }
                    }
                    break;
                case 6:
                    if (model.UseType == 1)//无门槛
                    {
                        if (model.DiscountWay == 1)//固定金额
                        {
                            item.Discount = string.Format(I18n.T("无门槛减{0}元"), model.DiscountValue.ToString("0.##"));
                        }
                        else if (model.DiscountWay == 2)//随机金额
                        {
                            item.Discount = isMy ? string.Format(I18n.T("无门槛减{0}元"), model.DiscountValue.ToString("0.##")) : string.Format(I18n.T("无门槛随机减{0}至{1}元"), model.DiscountStartValue.ToString("0.##"), model.DiscountEndValue.ToString("0.##"));
                        }
                    }
                    else if (model.UseType == 2)//有门槛
                    {
                        if (model.DiscountWay == 1)//固定金额
                        {
                            item.Discount = string.Format(I18n.T("订单满{0}元减{1}元 "), model.WithUseAmount.ToString("0.##"), model.DiscountValue.ToString("0.##"));
                        }
                        else if (model.DiscountWay == 2)//随机金额
                        {
                            item.Discount = isMy ? string.Format(I18n.T("订单满{0}元减{1}元 "), model.WithUseAmount.ToString("0.##"), model.DiscountValue.ToString("0.##")) : string.Format(I18n.T("订单满{0}元随机减{1}至{2}元 "), model.WithUseAmount.ToString("0.##"), model.DiscountStartValue.ToString("0.##"), model.DiscountEndValue.ToString("0.##"));
                        }
                    }
                    break;
            }

            // The usage and receive texts default to the unlimited wording. They switch to the
            // days-and-count wording only when the matching flag equals YesOrNoEnum.Yes.
            item.UseInfo = I18n.T("不限量使用");
            if (model.IsLimitUse == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                item.UseInfo = string.Format(I18n.T("{0} 天内限用 {1} 张"), model.LimitUseDays, model.LimitUseCount);
            }

            item.ReceiveInfo = I18n.T("不限制领取");
            if (model.IsLimitReceive == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                item.ReceiveInfo = string.Format(I18n.T("{0} 天内限领 {1} 张"), model.LimitReceiveDays, model.LimitReceiveCount);
            }

            // The goods and shop texts default to the excluded-list wording, so any value other
            // than the all or allowed-list enum members is shown as an excluded list.
            item.LimitGoodsWay = I18n.T("指定商品不可用");
            if (model.LimitGoodsWay == (int)LimitGoodsWayEnum.全部商品可用) item.LimitGoodsWay = I18n.T("全部商品可用");
            else if (model.LimitGoodsWay == (int)LimitGoodsWayEnum.指定商品可用) item.LimitGoodsWay = I18n.T("指定商品可用");

            item.LimitShopWay = I18n.T("指定门店不可用");
            if (model.LimitShopWay == (int)LimitShopWayEnum.全部门店可用) item.LimitShopWay = I18n.T("全部门店可用");
            else if (model.LimitShopWay == (int)LimitShopWayEnum.指定门店可用) item.LimitShopWay = I18n.T("指定门店可用");
            item.LimitDateTimeWay = "";
            // Date exclusions are parsed again from the same JSON that CheckLimitDateTime reads
            // and are sorted by LimitType. Each rule adds one phrase ending in a semicolon, built
            // from its LimitTimeStr, with weekly and monthly rules prefixed. A blank string or a
            // way other than 1 gives an empty text.
            if (model.LimitDateTimeWay == 1 && !string.IsNullOrWhiteSpace(model.LimitDateTime))
            {
                var list = JsonConvert.DeserializeObject<List<ConponLimitDateTimeDto>>(model.LimitDateTime);
                foreach (var limitDateTimeDto in list.OrderBy(p => p.LimitType).ToList())
                {
                    if (limitDateTimeDto.LimitType == (int)ConponLimitTimeEnum.每周)
                    {
                        item.LimitDateTimeWay += "每" + limitDateTimeDto.LimitTimeStr + "不可用;";
                    }
                    else if (limitDateTimeDto.LimitType == (int)ConponLimitTimeEnum.每月)
                    {
                        item.LimitDateTimeWay += "每月" + limitDateTimeDto.LimitTimeStr + "不可用;";
                    }
                    else
                    {
                        item.LimitDateTimeWay += limitDateTimeDto.LimitTimeStr + "不可用;";
                    }
                }
            }

            // The one-time text is the default; only IsAllowManyTimesUse equal to YesOrNoEnum.Yes
            // switches to the many-times text.
            item.AllowManyTimesUse = I18n.T("一次性使用");
            if (model.IsAllowManyTimesUse == (int)Data.Enums.YesOrNoEnum.Yes) item.AllowManyTimesUse = I18n.T("可多次使用");

            return item;
        }
        /// <summary>
        /// 微信领取
        /// </summary>
        /// <returns></returns>
        public ToResultJson ReceiveCompVolume(string conponId, string memId, bool wechat = true, string pwd = "")
        {
            // Checks run in this order, and the first failure returns: member, level, coupon
            // exists and is undeleted, fixed end date not passed, and WeChat display allowed when
            // wechat is true. Then come SendCount below Quota, security password, total receive
            // limit, member level, receive limit per period, and finally points or balance. Only
            // after all of them pass is the issuable count taken from the cache list.
            var meminfo = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId, true);
            if (meminfo == null || string.IsNullOrWhiteSpace(meminfo.Id))
            {
                return new ToResultJson(0, "009905", "会员信息不存在");
            }

            var wxlevel = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == meminfo.LevelID, true);
            if (wxlevel == null)
            {
                return new ToResultJson(0, "300101", "会员等级信息不存在");
            }

            var conponModel = _ConponInfoRepository.Find(x => x.Id == conponId && x.IsDelete == 0);
            if (conponModel == null)
            {
                return new ToResultJson(0, "000000", "您领取的优惠券不存在");
            }

            // Only fixed-date coupons (ValidType 2) can be over at receive time. A ValidEndTime
            // earlier than today's yyyyMMdd rejects the receive, and a coupon ending today can
            // still be received.
            if (conponModel.ValidType == 2)
            {
                var date = DateTimeExtension.ToShortValue(DateTime.Now);
                if (conponModel.ValidEndTime < date)
                {
                    return new ToResultJson(0, "000000", "您领取的优惠券活动已经结束");
                }
            }

            if (wechat && conponModel.IsAllowWechatShow == (int)Data.Enums.YesOrNoEnum.No)
            {
                return new ToResultJson(0, "000000", "您领取的优惠券不允许微信领取");
            }

            // This test uses the stored SendCount counter, before the cache list is consulted;
            // either one can stop a receive.
            if (conponModel.SendCount >= conponModel.Quota)
            {
                return new ToResultJson(0, "000000", "优惠券发放已结束");
            }

            var sysargservice = new SysArgumentService(_WorkContext);
            var sysarg = sysargservice.GetCacheByCompID(false);

            // When the company enables the security password and ReceiveMode is not 1,
            // SecureHelper.MD5(pwd) must equal the member's stored PassWord. Under ReceiveMode 1
            // no password is asked.
            if (sysarg.IsEnableSecurityPwd == 1 && conponModel.ReceiveMode != 1)
            {
                if (meminfo.PassWord != SecureHelper.MD5(pwd))
                {
                    //领取失败，您输入的密码不正确
                    return new ToResultJson(0, "000000", "您输入的密码不正确");
                }
            }

            #region 领取方式

            //总领取次数
            if (conponModel.IsLimitReceiveTotal == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                // Counts only this member's manual, non-transferred receives of this coupon;
                // issues made in other ways do not count toward LimitReceiveTotal. Example:
                // LimitReceiveTotal 2 and two earlier manual receives block a third.
                var sends = _ConponSendLogRepository.GetAll(true).Where(x => x.CompID == _WorkContext.CompID && x.ConponID == conponId && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && memId == x.MemID && x.IsTransferred == 0).Count();
                if (sends >= conponModel.LimitReceiveTotal)
                {
                    return new ToResultJson(0, "000000", "您的优惠券已达到领取最大限度");
                }
            }

            if (conponModel.LimitMemLevelWay == 1 && !string.IsNullOrWhiteSpace(conponModel.LimitMemLevel) && !conponModel.LimitMemLevel.Split(',').ToArray().Contains(meminfo.LevelID))
            {
                return new ToResultJson(0, "000000", "当前会员等级不可领取该优惠券");
            }

            //时间限制
            if (conponModel.IsLimitReceive == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                // The period starts LimitReceiveDays days before now, as a long time value
                // compared with SendTime. Example: LimitReceiveDays 7 and LimitReceiveCount 1
                // allow one manual receive in any rolling seven days.
                var timer = DateTime.Now.AddDays(-conponModel.LimitReceiveDays).ToLongValue();
                var sends = _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == conponId && x.MemID == memId && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && x.SendTime >= timer && x.IsTransferred == 0).Count();
                if (sends >= conponModel.LimitReceiveCount)
                {
                    return new ToResultJson(0, "000000", "今日优惠券已达到领取上限");
                }
            }

            // The same account object is checked here, debited below and passed to Update, even
            // when the coupon costs nothing.
            var memAccountInfo = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.积分领取 && memAccountInfo.Point < conponModel.ReceiveCost)
            {
                return new ToResultJson(0, "000000", "您的积分不够");
            }
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.余额领取 && memAccountInfo.Money < conponModel.ReceiveCost)
            {
                return new ToResultJson(0, "000000", "您的余额不够");
            }
            #endregion

            // The cache list holds one number, the remaining issuable count. Popping it takes it
            // off the list, so a concurrent caller finds the list empty and waits here until it is
            // pushed back. While the list stays empty the loop sleeps one second per try. From the
            // tenth try on it rebuilds the value as Quota minus non-transferred issued rows,
            // floored at 0, and pushes it, so a missing list is recovered after about ten seconds.
            int i = 1;
            var num = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}");
            while (string.IsNullOrWhiteSpace(num))
            {
                i++;
                Thread.Sleep(1000);
                num = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}");

                if (i >= 10 && string.IsNullOrWhiteSpace(num))
                {
                    int sendCountTemp = 0;
                    var sendLogList = _ConponSendLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conponModel.Id && p.IsTransferred == 0);
                    if (sendLogList != null && sendLogList.Any())
                    {
                        sendCountTemp = sendLogList.Count();
                    }

                    if (conponModel.Quota > sendCountTemp)
                    {
                        LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", conponModel.Quota - sendCountTemp);
                    }
                    else
                    {
                        LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", 0);
                    }
                }
            }

            int num_int = 0;
            int.TryParse(num, out num_int);
            // A value below 1, including an unparsable one read as 0, is pushed back unchanged and
            // the call fails. Otherwise one unit is reserved by pushing back the value minus one:
            // popping 5 pushes 4.
            if (1 > num_int)
            {
                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num_int);
                return new ToResultJson(0, "000000", "优惠券发送数量不足");
            }
            else
            {
                num_int = num_int - 1;

                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num_int);
            }

            var wxCardTicketService = new WxCardTicketService(_WorkContext);
            var busSvc = new BusinessService(_WorkContext);
            var conponCode = "";
            // GetVolumeCode is called until it yields a code not yet used by any issued row of
            // this company; an empty code also repeats the loop.
            while (string.IsNullOrWhiteSpace(conponCode))
            {
                conponCode = busSvc.GetVolumeCode();
                if (_ConponSendLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ConponCode == conponCode))
                {
                    conponCode = "";
                }
            }

            var conponSendInfo = new ConponSendLog();
            conponSendInfo.Id = IdWorker.Current.nextId();
            conponSendInfo.ConponID = conponModel.Id;
            conponSendInfo.Category = conponModel.Category;
            conponSendInfo.MemID = memId;
            conponSendInfo.State = (int)ConponStateEnum.未使用;
            conponSendInfo.ConponCode = conponCode;
            conponSendInfo.Category = conponModel.Category;
            // With DiscountWay 2 the issued amount is drawn in whole cents. Random.Next excludes
            // its upper bound, so start 1.00 and end 5.00 give 100 to 499 cents, that is 1.00 to
            // 4.99. Equal bounds give that exact value, and a start above the end makes Next
            // throw. The stored Quota is randomQuota.
            if (conponModel.DiscountWay == 2)
            {
                Random rd = new Random();
                var m1 = (int)(conponModel.DiscountStartValue * 100);
                var m2 = (int)(conponModel.DiscountEndValue * 100);
                var discardedCents = rd.Next(m1, m2);
                var discardedQuota = Convert.ToDecimal(discardedCents) / 100;

                var mk1 = (int)(conponModel.DiscountStartValue * 100);
                var mk2 = (int)(conponModel.DiscountEndValue * 100);
                var randomQuotaCents = rd.Next(mk1, mk2);
                var randomQuota = Convert.ToDecimal(randomQuotaCents) / 100;

                conponSendInfo.Quota = randomQuota;
            }
            else
            {
                conponSendInfo.Quota = conponModel.DiscountValue;
            }

            // OriginalQuota starts equal to Quota; GetMyConponDetailById shows the first as the
            // issued amount and the second as the remainder.
            conponSendInfo.OriginalQuota = conponSendInfo.Quota;
            // The issued window is fixed at receive time. ValidType 1 spans DateTime.MinValue to
            // MaxValue. Type 3 starts today and ends ValidDays - 1 days later, so ValidDays 7
            // covers today plus six days. Type 4 starts tomorrow and ends ValidDays days from
            // today, also seven days for ValidDays 7. Other values leave both times unset.
            switch (conponModel.ValidType)
            {
                case 1://永久有效
                    conponSendInfo.StartTime = DateTime.MinValue.ToShortValue();
                    conponSendInfo.EndTime = DateTime.MaxValue.ToShortValue();
                    break;
                case 2://固定日期
                    conponSendInfo.StartTime = conponModel.ValidStartTime;
                    conponSendInfo.EndTime = conponModel.ValidEndTime;
                    break;
                case 3://领券当日起【开始】
                    conponSendInfo.StartTime = DateTime.Now.ToShortValue();
                    conponSendInfo.EndTime = DateTime.Now.AddDays(conponModel.ValidDays - 1).ToShortValue();
                    break;
                case 4://领券次日起【开始】
                    conponSendInfo.StartTime = DateTime.Now.AddDays(1).ToShortValue();
                    conponSendInfo.EndTime = DateTime.Now.AddDays(conponModel.ValidDays).ToShortValue();
                    break;
            }
            // SendTime is the long form of now, which the per-period receive limit compares
            // against.
            conponSendInfo.SendTime = DateTime.Now.ToLongValue();
            conponSendInfo.ShopID = _WorkContext.ShopID;
            conponSendInfo.GetConpunWay = (int)ConponGetConpunWayEnum.会员手动领取;
            conponSendInfo.ActivityUseId = "";
            //获取卡券信息
            conponSendInfo.IsCardTicket = wxCardTicketService.GetCacheList().Any(p => p.IsDelete == 0 && p.VolumeID == conponModel.Id) ? (int)Data.Enums.YesOrNoEnum.Yes : (int)Data.Enums.YesOrNoEnum.No;

            conponSendInfo.Create(_WorkContext.User);
            _ConponSendLogRepository.Create(conponSendInfo);

            // SendCount is recomputed from the issued rows rather than incremented. The added 1
            // stands for the row created above, which has not been committed when this count runs.
            conponModel.SendCount = 1 + _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == conponId && x.CompID == _WorkContext.CompID && x.IsTransferred == 0).Count();
            _ConponInfoRepository.Update(conponModel);

            // Balance mode: the account is debited in memory, and a MoneyLog records the start,
            // the change (negative cost) and the end. Example: balance 50 and cost 20 give start
            // 50, change -20 and end 30.
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.余额领取)
            {
                var moneylog = new MoneyLog();
                moneylog.Id = IdWorker.Current.nextId();
                moneylog.BillCode = "";
                moneylog.MemID = memId;
                moneylog.ShopID = _WorkContext.ShopID;
                moneylog.ChangeInfo = I18n.T("会员手动兑换票券余额变动");
                moneylog.ChangeType = (int)MoneyChangeTypeEnum.会员兑换优惠券;
                moneylog.StartMoney = memAccountInfo.Money;
                moneylog.ChangeMoney = conponModel.ReceiveCost * -1;
                moneylog.EndMoney = memAccountInfo.Money = memAccountInfo.Money - conponModel.ReceiveCost;
                moneylog.Create(_WorkContext.User);
                var compService = new Luck.Server.Application.CompService();
                var proValueServicelogList = compService.GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);

                if (proValueServicelogList != null)
                {
                    // A balance-change record is also written through BusinessService when the
                    // company has a "商家结算" service entry that is tied to this shop with
                    // IsPermanent 2 or 3, or that has IsPermanent 0 or 1. That entry must also
                    // have IsPermanent 1 or 2, or a PassDate not yet passed.
                    if (proValueServicelogList.Any(p => p.ServiceName == "商家结算"))
                    {
                        //获取商家结算系统服务信息
                        WelrelixValueServiceLog serviceModel = proValueServicelogList.FirstOrDefault(p => p.ServiceName == "商家结算" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                        if (serviceModel != null)
                        {
                            if (serviceModel.IsPermanent == 1 || serviceModel.IsPermanent == 2 || (serviceModel.PassDate > 0 && serviceModel.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                            {
                                busSvc.AddMemberBalanceChangesrecord(moneylog.ChangeMoney, moneylog.MemID, moneylog.ShopID, moneylog.ChangeType, moneylog.AccountType, moneylog.Id, moneylog.CreateTime);
                            }
                        }
                    }
                }

                _MoneyLogRepository.Create(moneylog);
            }

            ///积分变动方法
            var pointinfoList = new List<PointLog>();
            PointLog addConponSendPointLog = new PointLog();
            // Points mode mirrors the balance path with a PointLog. The log is also kept in
            // pointinfoList so the card package can be updated after the commit.
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.积分领取)
            {
                var point = new PointLog();
                point.Id = IdWorker.Current.nextId();
                point.BillCode = "";
                point.MemID = memId;
                point.ShopID = _WorkContext.ShopID;
                point.ChangeInfo = I18n.T("会员手动兑换票券积分变动");
                point.PointType = (int)PointChangeTypeEnum.会员兑换优惠券;
                point.StartPoint = memAccountInfo.Point;
                point.ChangePoint = conponModel.ReceiveCost * -1;
                addConponSendPointLog = point;
                addConponSendPointLog.EndPoint = memAccountInfo.Point = memAccountInfo.Point - (conponModel.ReceiveCost);
                addConponSendPointLog.Create(_WorkContext.User);

                _PointLogRepository.Create(addConponSendPointLog);
                pointinfoList.Add(addConponSendPointLog);
            }
            _MemberAccountRepository.Update(memAccountInfo);
            // One commit persists the send log, the coupon's SendCount, the money or point log and
            // the account. A failure in the card-package update afterwards is only logged and does
            // not change the result.
            var result = _UnitOfWork.Commit() ? 1 : 0;
            if (result > 0)
            {
                try
                {
                    if (pointinfoList.Count > 0)
                    {
                        var cardService = new WxCardPackageService(_WorkContext);
                        cardService.UpdateCardPointInfo(meminfo, pointinfoList, wxlevel, memAccountInfo);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"卡包更新失败：{ex.Message}", ex);
                }

                RemoveCacheList();
            }
            else
            {
                //领取优惠券失败增加领取优惠券一张
                int num2 = num_int + 1;

                // When the commit fails, num_int + 1 is pushed, which equals the value popped
                // earlier. Example: popped 5, pushed 4, commit fails, 5 is pushed.
                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num2);
            }

            // CreateLog is written with no before or after entity, only the action and channel
            // text together with the commit result.
            CreateLog(null, null, ActionsType.Add, "优惠券", "微信手动领取", (byte)result);
            if (result <= 0)
            {
                return new ToResultJson(0, "000000", "领取失败");
            }
            return new ToResultJson(1, "000000", "领取成功");
        }
        /// <summary>
        /// 先支付后购买优惠券
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson WxReceiveCompVolumePayPublic(CouponWechatDto inputDto)
        {
            // Starts an online payment for buying a coupon and issues nothing itself. For a member
            // it repeats the receive checks and confirms a unit is left. It then saves a temporary
            // order carrying inputDto as JSON and asks LuckPayUtility.JsPay for a prepayment. On
            // success it stores a prepayment log and updates the temporary order.
            ToResultJson resultDto = new ToResultJson(0, "");

            var memCardService =new MemCardService(_WorkContext);
            var busSvc = new BusinessService(_WorkContext);

            // DetailDetail is the whole input serialized once; the same text is stored with the
            // temporary order and in the prepayment log.
            string DetailDetail = JsonConvert.SerializeObject(inputDto);
            // billCode, a GUID without dashes, ties the request together: it is sent as attach and
            // terminal_trace and appears in the notify URL and the prepayment log.
            string billCode = System.Guid.NewGuid().ToString("N");
            var compPaymentInfo = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

            // A blank PayType defaults to "010". If the company's enabled pay list lacks the code,
            // 300011 is returned. The switch names only codes 010, 020, 200 and 300 in the
            // message; any other code leaves the name empty.
            if (string.IsNullOrWhiteSpace(inputDto.PayType))
            {
                inputDto.PayType = "010";
            }

            if (!new SysArgumentService(_WorkContext).PayOnList().Any(p => p.code == inputDto.PayType))
            {
                resultDto.code = "300011";
                var paymsg = "";
                switch (inputDto.PayType)
                {
                    case "010":
                        paymsg = "微信";
                        break;
                    case "020":
                        paymsg = "支付宝";
                        break;
                    case "200":
                        paymsg = "数字人民币";
                        break;
                    case "300":
                        paymsg = "一卡通";
                        break;
                }
                resultDto.msg = "企业未启用" + paymsg + "支付功能";
                return resultDto;
            }

            #region 会员校验
            //校验用户信息
            if (inputDto.MemID != _WorkContext.CompID.ToString())
            {
                // The whole member and coupon check block is skipped when MemID equals the company
                // id as a string. Card State 1 is rejected, and a PassDate before today counts as
                // expired, both unless CardID is "0000"; a PassDate of 0 never expires.
                var member = _MemCardRepository.Single(p => p.Id == inputDto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, false);
                if (member == null || string.IsNullOrWhiteSpace(member.Id))
                {
                    return new ToResultJson(0, "009905", "会员信息不存在");
                }
                if (member.CardID != "0000" && member.State == 1)//会员卡状态是否正常
                {
                    return new ToResultJson(0, "300031");//会员卡状态异常，不可用
                }

                DateTime now = DateTime.Now;
                var nowTime = now.ToLongValue();
                var nowDate = now.ToShortValue();
                if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < nowDate)//会员卡过期
                {
                    return new ToResultJson(0, "300137");//会员卡已过期，不可用
                }

                var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, true);
                if (account == null)
                {
                    return new ToResultJson(0, "300002");//会员账户不存在
                }
                var level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID, true);
                if (level == null)
                {
                    return new ToResultJson(0, "300101");//会员等级不存在
                }

                // The password is compared only when one is supplied and the company enables the
                // security password.
                if (!string.IsNullOrEmpty(inputDto.Pwd) && busSvc.SysArguments.IsEnableSecurityPwd == 1 && (SecureHelper.MD5(inputDto.Pwd) != member.PassWord))
                {
                    return new ToResultJson(0, "300045");
                }

                #region 领取校验
                // These checks match ReceiveCompVolume with wechat true, except that there is no
                // point or balance check and the password rule above does not depend on
                // ReceiveMode.
                var conponModel = _ConponInfoRepository.Find(x => x.Id == inputDto.ConponID && x.IsDelete == 0);
                if (conponModel == null)
                {
                    return new ToResultJson(0, "000000", "您领取的优惠券不存在");
                }

                if (conponModel.ValidType == 2)
                {
                    var date = DateTimeExtension.ToShortValue(DateTime.Now);
                    if (conponModel.ValidEndTime < date)
                    {
                        return new ToResultJson(0, "000000", "您领取的优惠券活动已经结束");
                    }
                }

                if (conponModel.IsAllowWechatShow == (int)Data.Enums.YesOrNoEnum.No)
                {
                    return new ToResultJson(0, "000000", "您领取的优惠券不允许微信领取");
                }

                if (conponModel.SendCount >= conponModel.Quota)
                {
                    return new ToResultJson(0, "000000", "优惠券发放已结束");
                }

                //总领取次数
                if (conponModel.IsLimitReceiveTotal == (int)Data.Enums.YesOrNoEnum.Yes)
                {
                    var sends = _ConponSendLogRepository.GetAll(true).Where(x => x.CompID == _WorkContext.CompID && x.ConponID == inputDto.ConponID && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && inputDto.MemID == x.MemID && x.IsTransferred == 0).Count();
                    if (sends >= conponModel.LimitReceiveTotal)
                    {
                        return new ToResultJson(0, "000000", "您的优惠券已达到领取最大限度");
                    }
                }

                if (conponModel.LimitMemLevelWay == 1 && !string.IsNullOrWhiteSpace(conponModel.LimitMemLevel) && !conponModel.LimitMemLevel.Split(',').ToArray().Contains(member.LevelID))
                {
                    return new ToResultJson(0, "000000", "当前会员等级不可领取该优惠券");
                }

                //时间限制
                if (conponModel.IsLimitReceive == (int)Data.Enums.YesOrNoEnum.Yes)
                {
                    var timer = DateTime.Now.AddDays(-conponModel.LimitReceiveDays).ToLongValue();
                    var sends = _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == inputDto.ConponID && x.MemID == inputDto.MemID && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && x.SendTime >= timer && x.IsTransferred == 0).Count();
                    if (sends >= conponModel.LimitReceiveCount)
                    {
                        return new ToResultJson(0, "000000", "今日优惠券已达到领取上限");
                    }
                }

                // The cache list is read with the same wait-and-rebuild loop as ReceiveCompVolume,
                // but the popped value is pushed back unchanged. This only confirms that at least
                // one unit is left and reserves nothing.
                int i = 1;
                var num = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}");
                while (string.IsNullOrWhiteSpace(num))
                {
                    i++;
                    Thread.Sleep(1000);
                    num = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}");

                    if (i >= 10 && string.IsNullOrWhiteSpace(num))
                    {
                        int sendCountTemp = 0;
                        var sendLogList = _ConponSendLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conponModel.Id && p.IsTransferred == 0);
                        if (sendLogList != null && sendLogList.Any())
                        {
                            sendCountTemp = sendLogList.Count();
                        }

                        if (conponModel.Quota > sendCountTemp)
                        {
                            LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", conponModel.Quota - sendCountTemp);
                        }
                        else
                        {
                            LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", 0);
                        }
                    }
                }

                int num_int = 0;
                int.TryParse(num, out num_int);
                if (1 > num_int)
                {
                    LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num_int);
                    return new ToResultJson(0, "000000", "优惠券发送数量不足");
                }
                else
                {
                    LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num_int);
                }
                #endregion
            }
            #endregion

            #region 在线支付
            string key = String.Empty;
            string Terminalid = String.Empty;
            string Merchantno = String.Empty;
            string channeltype = String.Empty;
            string shopMerchantCodeID = String.Empty;

            ShopMerchantCodeService shopMerchantCodeService = new ShopMerchantCodeService(_WorkContext);
            // The merchant account for this shop and order type supplies the key, terminal,
            // merchant number and channel. Any status other than 1 returns its message.
            var sweepCodeModel = shopMerchantCodeService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, (int)Luck.Garvetra.Data.Enums.OrderTypeEnum.微信购买优惠券, false);
            if (sweepCodeModel.status != 1)
            {
                return new ToResultJson(0, "009901", sweepCodeModel.msg);
            }
            else
            {
                key = sweepCodeModel.PaySignKey;
                Terminalid = sweepCodeModel.PayTerminalID;
                Merchantno = sweepCodeModel.PayMerchantCode;
                channeltype = sweepCodeModel.PayChannelType;
                shopMerchantCodeID = sweepCodeModel.ShopMerchantCodeID;
            }

            // total_fee is a whole number of cents, so WXPayMoney 12.34 becomes "1234". notify_url
            // carries CompCode and billCode for the payment callback.
            var prepayRequest = new LuckJsPay()
            {
                app_id = _WorkContext.AuthorizerAppID,
                open_id = inputDto.OpenID,
                total_fee = long.Parse((inputDto.WXPayMoney * 100).ToString("F0")).ToString(),//微信为分为单位
                order_body = $"微信支付优惠券购买",
                attach = billCode,
                pay_type = inputDto.PayType,
                channel_type = channeltype,
                merchant_no = Merchantno,
                terminal_id = Terminalid,
                terminal_trace = billCode,
                terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss"),
                key = key,
                notify_url = $"{_WorkContext.WeChatDomain}/SweepPayReturn/PayReturn?CompCode={_WorkContext.CompCode}&BillCode={billCode}",

                ShopID = _WorkContext.ShopID,
                ShopName = _WorkContext.ShopName,
                CompID = _WorkContext.CompID,
                CompCode = _WorkContext.CompCode
            };

            //保存临时订单日志
            var tempOrder = new OrderTemp();
            tempOrder.Key = key;
            tempOrder.Terminalid = Terminalid;
            tempOrder.MerchantNo = Merchantno;
            tempOrder.ChannelType = channeltype;
            tempOrder.TerminalTrace = prepayRequest.terminal_trace;
            // The temporary order is recorded against MShopID and the current user. SaveOrderTemp
            // receives the serialized inputDto as its detail, and any failure it reports is
            // returned unchanged.
            tempOrder.ShopID = _WorkContext.MShopID;
            tempOrder.MasterID = _WorkContext.UID;
            tempOrder.ShopMerchantCodeID = shopMerchantCodeID;

            ToResultJson saveTempResult = new BusinessService(_WorkContext).SaveOrderTemp(tempOrder, (int)Luck.Garvetra.Data.Enums.OrderTypeEnum.微信购买优惠券, DetailDetail, 2, true, 0);
            if (saveTempResult.status != 1)
            {
                return saveTempResult;
            }

            string org_no = string.Empty;

            // org_no is resolved only when the context has an agent account and a matching entry
            // exists for the channel; otherwise it is sent empty.
            var org_id = _WorkContext.AgentAccount;
            if (!string.IsNullOrWhiteSpace(org_id))
            {
                var noInfo = new Server.Application.CompService().FindAgentOrgNoInfo(org_id, prepayRequest.channel_type);

                if (noInfo != null && !string.IsNullOrWhiteSpace(noInfo.OrgNo))
                {
                    org_no = noInfo.OrgNo;
                }
            }
            prepayRequest.orgNo = org_no;
            var isPayment = true;
            var jsapiResult = LuckPayUtility.JsPay(prepayRequest);
            // return_code "01" is treated as success. The flow number is escaped before it goes
            // into the SQL text. The amount in tbl_quickpaylog, stored in cents, is compared with
            // the temporary order's Money, and a mismatch returns 300916. When no log row is
            // found, the comparison is skipped.
            if (jsapiResult.return_code == "01")
            {
                var flowNo = global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(jsapiResult.out_trade_no ?? "");
                var quickPayLogInfo = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>($"select * from tbl_quickpaylog where FlowNo='{flowNo}'");
                if (quickPayLogInfo != null && (decimal.Parse(quickPayLogInfo.Ammount) / 100) != tempOrder.Money)
                {
                    LoggerHelper.Redis($"实际支付金额与在线支付金额不一致:out_trade_no-{jsapiResult.out_trade_no};");
                    return new ToResultJson(0, "300916");//未支付金额与在线支付金额不一致
                }

                isPayment = true;
                resultDto.status = 1;
                resultDto.data = jsapiResult;

                //保存预支付订单日志
                Luck.Server.Domain.Entities.PrePaymentLog logModel = new Luck.Server.Domain.Entities.PrePaymentLog();
                logModel.CompID = _WorkContext.CompID;
                logModel.OutTradeNo = jsapiResult.out_trade_no;
                logModel.BillCode = billCode;
                logModel.MemID = inputDto.MemID;
                logModel.OpenID = inputDto.OpenID;
                logModel.PayMoney = inputDto.WXPayMoney.ToString();
                logModel.Detail = DetailDetail;
                // The prepayment log, with BillType 25, links out_trade_no, billCode, member,
                // OpenID and amount. Its OutTradeNo and the pay type are then written back to the
                // temporary order.
                logModel.BillType = 25;
                new CompService().SetPrePaymentLog(logModel);

                tempOrder.OutTradeNo = logModel.OutTradeNo;
                tempOrder.PayType = jsapiResult.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(tempOrder);
            }
            else
            {
                // On failure the temporary order is deleted. A failed or throwing delete is only
                // logged, and the JsPay message is returned.
                isPayment = false;
                resultDto.status = 0;
                resultDto.msg = jsapiResult.return_msg;

                //删除临时订单日志
                try
                {
                    var deleteTempResult = new OrderTempService(_WorkContext).DeleteOrderTemp(tempOrder.Id, 0);
                    if (deleteTempResult.status != 1)
                    {
                        LoggerHelper.Redis($"WxReceiveCompVolumePayPublic--发起支付失败，删除临时订单失败:{deleteTempResult.msg}");
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"WxReceiveCompVolumePayPublic--发起支付失败，删除临时订单异常:{ex.Message}", ex);
                }
            }

            // The merchant-code shunt count is recorded for both outcomes, with isPayment false
            // only when JsPay failed.
            new ShopMerchantCodeService(_WorkContext).RecordMerchantCodeShuntNumNew(sweepCodeModel, (int)OrderTypeEnum.微信购买优惠券, isPayment);
            #endregion
            return resultDto;
        }
        /// <summary>
        /// 先购买后支付
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson WxReceiveCompVolumePay(CouponWechatDto inputDto)
        {
            // Runs after the member has paid online. It credits the payment as a top-up order and
            // verifies each online payment against tbl_quickpaylog. It then issues the coupon like
            // ReceiveCompVolume and, for balance mode, debits the cost from the just-credited
            // account. Everything is persisted by one commit at the end, while coupon failures
            // after payment go through keepTopUp instead.
            ToResultJson resultDto = new ToResultJson(0, "");
            //存储数据
            var shopInfoService = new ShopInfoService(_WorkContext).GetByID(_WorkContext.ShopID);
            //校验用户信息
            MemCard member = null;

            var busSvc = new BusinessService(_WorkContext);

            if (string.IsNullOrEmpty(inputDto.MemID))
            {
                return new ToResultJson(0, "300001");//会员不存在
            }
            member = _MemCardRepository.Single(p => p.Id == inputDto.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID, true);

            if (member == null)
            {
                return new ToResultJson(0, "300001");//会员不存在
            }
            // CardID "0000" skips both the State 1 rejection and the expiry check; a PassDate of 0
            // never expires.
            if (member.CardID != "0000" && member.State == 1)//会员卡状态是否正常
            {
                return new ToResultJson(0, "300031");//会员卡状态异常，不可用
            }

            DateTime now = DateTime.Now;
            var nowTime = now.ToLongValue();
            var nowDate = now.ToShortValue();

            if (member.CardID != "0000" && member.PassDate != 0 && member.PassDate < nowDate)//会员卡过期
            {
                return new ToResultJson(0, "300137");//会员卡已过期，不可用
            }
            var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == member.Id, true);
            if (account == null)
            {
                return new ToResultJson(0, "300002");//会员账户不存在
            }
            var level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID, true);
            if (level == null)
            {
                return new ToResultJson(0, "300101");//会员等级不存在
            }

            #region 订单号重复支付校验
            // A payment content already recorded in OrderPayment means this out_trade_no was
            // processed before, so a repeat call returns 990113 before anything is staged.
            if (inputDto.WXPayMoney > 0 && !string.IsNullOrEmpty(inputDto.OutTradeNo))
            {
                var orderpayment = _OrderPaymentRepository.Single(p => p.PayContent == inputDto.OutTradeNo, true);
                if (orderpayment != null)
                {
                    return new ToResultJson(0, "990113");//该订单号已支付
                }
            }
            #endregion

            TopUpOrder topUpOrder = new TopUpOrder();
            topUpOrder.CreateTime = now.ToLongValue();
            topUpOrder.Create(_WorkContext.User);
            topUpOrder.Id = IdWorker.Current.nextId();
            topUpOrder.ShopID = _WorkContext.ShopID;

            // The bill code is generated from the new id with BillTypeEnum.会员充值, so this purchase
            // is numbered as a member top-up.
            topUpOrder.BillCode = SingleNumGenerator.AutoGenerateBillCode(topUpOrder.Id, BillTypeEnum.会员充值);

            topUpOrder.MemID = inputDto.MemID;
            topUpOrder.GiveMoney = 0;
            topUpOrder.IsModify = (int)YesOrNoEnum.No;
            topUpOrder.TopUpRuleGiveMoney = 0;
            topUpOrder.Source = (int)TopUpSourceEnum.会员端;
            topUpOrder.TotalMoney = inputDto.WXPayMoney;//会员充值总金额
            topUpOrder.ActivityGiveMoney = 0;
            topUpOrder.GiveMoney = 0;
            topUpOrder.RealMoney = inputDto.WXPayMoney;//实抵金额 计算积分使用
            topUpOrder.Remark = "微信购买优惠券";
            topUpOrder.AccountType = 0;//0资金账户 1福利账户
            var pointinfoList = new List<PointLog>();
            ///充值
            busSvc.UpdateMemberMoneyByTopUp(topUpOrder, account, MoneyChangeTypeEnum.会员充值, inputDto.WXPayMoney, "微信购买优惠券", topUpOrder.AccountType);
            // The top-up is applied to account before these checks. TotalMoney was set to
            // WXPayMoney above, so the second check fails only if UpdateMemberMoneyByTopUp changed
            // it. Both returns come before any commit in this method.
            if (inputDto.WXPayMoney == 0)
            {
                return new ToResultJson(0, "300019");//支付金额出错
            }
            if (inputDto.WXPayMoney != topUpOrder.TotalMoney)
            {
                return new ToResultJson(0, "300005");//会员账户余额不足
            }

            // Only a positive WXPayMoney creates a payment row, with code 010 and OutTradeNo as
            // PayContent; a zero amount has already returned above.
            var orderPaymentList = new List<OrderPaymentDto>();
            if (inputDto.WXPayMoney > 0)
            {
                orderPaymentList.Add(new OrderPaymentDto()
                {
                    PaymentCode = "010",
                    PayAmount = inputDto.WXPayMoney,
                    PayContent = inputDto.OutTradeNo
                });
            }

            // Each payment row is tied to the top-up order's id, shop and creation time, with
            // order type 购买优惠券.
            foreach (var item in orderPaymentList)
            {
                OrderPayment payModel = new OrderPayment();
                payModel.InjectFrom(item);
                payModel.Id = IdWorker.Current.nextId();
                payModel.Create(_WorkContext.User);
                payModel.OrderType = (int)OrderTypeEnum.购买优惠券;
                payModel.OrderStatus = (int)OrderStatusEnum.待配送;
                payModel.OrderID = topUpOrder.Id;
                payModel.ShopID = topUpOrder.ShopID;
                payModel.CompID = _WorkContext.CompID;
                payModel.CreateTime = topUpOrder.CreateTime;

                // Codes 010, 020 and 200 are verified: the tbl_quickpaylog row for PayContent must
                // exist, and its Ammount divided by 100 must equal PayAmount, otherwise 300916 is
                // returned before the top-up is saved. Example: Ammount "1234" matches a PayAmount
                // of 12.34.
                if (new[] { "010", "020", "200" }.Contains(payModel.PaymentCode))
                {
                    //判断支付金额是否一致
                    var flowNo = global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(payModel.PayContent ?? "");
                    var quickPayLogInfo = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr).Single<Luck.Server.Domain.Entities.QuickPayLog>($"select * from tbl_quickpaylog where FlowNo='{flowNo}'");
                    if (quickPayLogInfo == null || (decimal.Parse(quickPayLogInfo.Ammount) / 100) != payModel.PayAmount)
                    {
                        return new ToResultJson(0, "300916");//未支付金额与在线支付金额不一致
                    }
                }

                _OrderPaymentRepository.Create(payModel);
            }
            // The order records the account's money and points after the top-up but before any
            // coupon cost is deducted.
            topUpOrder.CurrentMoney = account.Money;
            topUpOrder.CurrentPoint = account.Point;
            // The member has paid by now: a coupon that cannot be given still saves the top-up (order,
            // payment, credited account), so the paid money stays on the balance.
            Func<string, ToResultJson> keepTopUp = msg =>
            {
                _MemberAccountRepository.Update(account);
                _TopUpOrderRepository.Create(topUpOrder);
                // keepTopUp persists the account, the top-up order and the payment rows already
                // staged. Its commit result is not checked, and the caller always gets status 0
                // with the given message.
                _UnitOfWork.Commit();
                return new ToResultJson(0, "000000", msg);
            };

            // Unlike ReceiveCompVolume, this path has no password, member-level, point or balance
            // check before issuing.
            var conponModel = _ConponInfoRepository.Find(x => x.Id == inputDto.ConponID && x.IsDelete == 0);
            if (conponModel == null)
            {
                return keepTopUp("您领取的优惠券不存在");
            }

            if (conponModel.ValidType == 2)
            {
                var date = DateTimeExtension.ToShortValue(DateTime.Now);
                if (conponModel.ValidEndTime < date)
                {
                    return keepTopUp("您领取的优惠券活动已经结束");
                }
            }

            if (conponModel.IsAllowWechatShow == (int)Data.Enums.YesOrNoEnum.No)
            {
                return keepTopUp("您领取的优惠券不允许微信领取");
            }

            if (conponModel.SendCount >= conponModel.Quota)
            {
                return keepTopUp("优惠券发放已结束");
            }

            #region 领取方式

            //总领取次数
            if (conponModel.IsLimitReceiveTotal == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                var sends = _ConponSendLogRepository.GetAll(true).Where(x => x.CompID == _WorkContext.CompID && x.ConponID == conponModel.Id && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && member.Id == x.MemID && x.IsTransferred == 0).Count();
                if (sends >= conponModel.LimitReceiveTotal)
                {
                    return keepTopUp("您的优惠券已达到领取最大限度");
                }
            }

            //时间限制
            if (conponModel.IsLimitReceive == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                var timer = DateTime.Now.AddDays(-conponModel.LimitReceiveDays).ToLongValue();
                var sends = _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == conponModel.Id && x.MemID == member.Id && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && x.SendTime >= timer && x.IsTransferred == 0).Count();
                if (sends >= conponModel.LimitReceiveCount)
                {
                    return keepTopUp("今日优惠券已达到领取上限");
                }
            }

            #endregion
            // The reservation works as in ReceiveCompVolume. Running out here still keeps the
            // top-up, after the popped value has been pushed back.
            int i = 1;
            var num = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}");
            while (string.IsNullOrWhiteSpace(num))
            {
                i++;
                Thread.Sleep(1000);
                num = LuckCache.CacheInstance.ListLeftPop($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}");

                if (i >= 10 && string.IsNullOrWhiteSpace(num))
                {
                    int sendCountTemp = 0;
                    var sendLogList = _ConponSendLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conponModel.Id && p.IsTransferred == 0);
                    if (sendLogList != null && sendLogList.Any())
                    {
                        sendCountTemp = sendLogList.Count();
                    }

                    if (conponModel.Quota > sendCountTemp)
                    {
                        LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", conponModel.Quota - sendCountTemp);
                    }
                    else
                    {
                        LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", 0);
                    }
                }
            }

            int num_int = 0;
            int.TryParse(num, out num_int);
            if (1 > num_int)
            {
                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num_int);
                return keepTopUp("优惠券发送数量不足");
            }
            else
            {
                num_int = num_int - 1;

                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num_int);
            }

            var wxCardTicketService = new WxCardTicketService(_WorkContext);
            var conponCode = "";
            while (string.IsNullOrWhiteSpace(conponCode))
            {
                conponCode = busSvc.GetVolumeCode();
                if (_ConponSendLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ConponCode == conponCode))
                {
                    conponCode = "";
                }
            }

            var conponSendInfo = new ConponSendLog();
            conponSendInfo.Id = IdWorker.Current.nextId();
            conponSendInfo.ConponID = conponModel.Id;
            conponSendInfo.Category = conponModel.Category;
            conponSendInfo.MemID = member.Id;
            conponSendInfo.State = (int)ConponStateEnum.未使用;
            conponSendInfo.ConponCode = conponCode;
            conponSendInfo.Category = conponModel.Category;
            if (conponModel.DiscountWay == 2)
            {
                Random rd = new Random();
                var m1 = (int)(conponModel.DiscountStartValue * 100);
                var m2 = (int)(conponModel.DiscountEndValue * 100);
                var discardedCents = rd.Next(m1, m2);
                var discardedQuota = Convert.ToDecimal(discardedCents) / 100;

                var mk1 = (int)(conponModel.DiscountStartValue * 100);
                var mk2 = (int)(conponModel.DiscountEndValue * 100);
                var randomQuotaCents = rd.Next(mk1, mk2);
                var randomQuota = Convert.ToDecimal(randomQuotaCents) / 100;

                conponSendInfo.Quota = randomQuota;
            }
            else
            {
                conponSendInfo.Quota = conponModel.DiscountValue;
            }

            conponSendInfo.OriginalQuota = conponSendInfo.Quota;
            switch (conponModel.ValidType)
            {
                case 1://永久有效
                    conponSendInfo.StartTime = DateTime.MinValue.ToShortValue();
                    conponSendInfo.EndTime = DateTime.MaxValue.ToShortValue();
                    break;
                case 2://固定日期
                    conponSendInfo.StartTime = conponModel.ValidStartTime;
                    conponSendInfo.EndTime = conponModel.ValidEndTime;
                    break;
                case 3://领券当日起【开始】
                    conponSendInfo.StartTime = DateTime.Now.ToShortValue();
                    conponSendInfo.EndTime = DateTime.Now.AddDays(conponModel.ValidDays - 1).ToShortValue();
                    break;
                case 4://领券次日起【开始】
                    conponSendInfo.StartTime = DateTime.Now.AddDays(1).ToShortValue();
                    conponSendInfo.EndTime = DateTime.Now.AddDays(conponModel.ValidDays).ToShortValue();
                    break;
            }
            conponSendInfo.SendTime = DateTime.Now.ToLongValue();
            conponSendInfo.ShopID = _WorkContext.ShopID;
            conponSendInfo.GetConpunWay = (int)ConponGetConpunWayEnum.会员手动领取;
            conponSendInfo.ActivityUseId = "";
            //获取卡券信息
            conponSendInfo.IsCardTicket = wxCardTicketService.GetCacheList().Any(p => p.IsDelete == 0 && p.VolumeID == conponModel.Id) ? (int)Data.Enums.YesOrNoEnum.Yes : (int)Data.Enums.YesOrNoEnum.No;

            conponSendInfo.Create(_WorkContext.User);
            _ConponSendLogRepository.Create(conponSendInfo);

            conponModel.SendCount = 1 + _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == conponModel.Id && x.CompID == _WorkContext.CompID && x.IsTransferred == 0).Count();
            _ConponInfoRepository.Update(conponModel);

            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.余额领取)
            {
                var moneylog = new MoneyLog();
                moneylog.Id = IdWorker.Current.nextId();
                moneylog.BillCode = "";
                moneylog.MemID = member.Id;
                moneylog.ShopID = _WorkContext.ShopID;
                moneylog.ChangeInfo = I18n.T("会员手动兑换票券余额变动");
                moneylog.ChangeType = (int)MoneyChangeTypeEnum.会员兑换优惠券;
                moneylog.StartMoney = account.Money;
                moneylog.ChangeMoney = conponModel.ReceiveCost * -1;
                moneylog.EndMoney = account.Money = account.Money - conponModel.ReceiveCost;
                moneylog.Create(_WorkContext.User);
                moneylog.CreateTime = DateTime.Now.AddSeconds(1).ToLongValue();
                var compService = new Luck.Server.Application.CompService();
                var proValueServicelogList = compService.GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                if (proValueServicelogList != null)
                {
                    if (proValueServicelogList.Any(p => p.ServiceName == "商家结算"))
                    {
                        //获取商家结算系统服务信息
                        WelrelixValueServiceLog serviceModel = proValueServicelogList.FirstOrDefault(p => p.ServiceName == "商家结算" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                        if (serviceModel != null)
                        {
                            if (serviceModel.IsPermanent == 1 || serviceModel.IsPermanent == 2 || (serviceModel.PassDate > 0 && serviceModel.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue()))
                            {
                                busSvc.AddMemberBalanceChangesrecord(moneylog.ChangeMoney, moneylog.MemID, moneylog.ShopID, moneylog.ChangeType, moneylog.AccountType, moneylog.Id, moneylog.CreateTime);
                            }
                        }
                    }
                }
                _MoneyLogRepository.Create(moneylog);
            }

            // MemberUpgrade receives the account after the top-up and the coupon cost. The member
            // and account are passed to Update just before the commit.
            busSvc.MemberUpgrade(member, account, "", "", true);

            // With the setting "1", order processing is queued as an OrderTaskQueue row holding
            // JSON snapshots of the order, payments, member (Remark cleared) and account, saved in
            // the same commit. Any other value runs OrderLogicDealwithAsync immediately. The
            // card-package update after the commit runs only when the value is exactly "0".
            var openQueue = Configs.AppSettingsValue("OrderTaskAsync");
            List<MemCard> modifyMember = new List<MemCard>();
            List<MemberAccount> modifyMemberAccount = new List<MemberAccount>();
            if (openQueue == "1")
            {
                MemCard newMem = new MemCard();
                newMem.InjectFrom(member);
                newMem.Remark = string.Empty;
                OrderTaskQueue taskQueue = new OrderTaskQueue()
                {
                    Id = IdWorker.Current.nextId(),
                    OrderType = (int)OrderTypeEnum.购买优惠券,
                    OrderInfo = Newtonsoft.Json.JsonConvert.SerializeObject(topUpOrder),
                    StaffData = Newtonsoft.Json.JsonConvert.SerializeObject(new List<OrderStaffCommissionDto>()),
                    CompID = topUpOrder.CompID,
                    CompCode = _WorkContext.CompCode,
                    CreateTime = topUpOrder.CreateTime,
                    State = 0,
                    PayMentInfo = Newtonsoft.Json.JsonConvert.SerializeObject(orderPaymentList),
                    MemberInfo = Newtonsoft.Json.JsonConvert.SerializeObject(newMem),
                    MemberAccountInfo = Newtonsoft.Json.JsonConvert.SerializeObject(account),
                    MasterID = topUpOrder.CreateUid,//操作员ID
                    ShopID = topUpOrder.ShopID,
                    MemLevelInfo = level.Id
                };
                _OrderTaskQueueRepository.Create(taskQueue);
            }
            else
            {
                new OrderTaskQueueService(_WorkContext).OrderLogicDealwithAsync((int)OrderTypeEnum.购买优惠券, null, topUpOrder, null, null, null, null, new List<OrderStaffCommissionDto>(), null, orderPaymentList, member, account, ref modifyMember, ref modifyMemberAccount);
            }
            // Staff commission is calculated synchronously on both branches, with an empty staff
            // list.
            new OrderTaskQueueService(_WorkContext).ConsumeCalculateStaffCommissionSynchro((int)OrderTypeEnum.购买优惠券, null, topUpOrder, null, null, null, null, new List<OrderStaffCommissionDto>(), null, orderPaymentList, member);


            _MemCardRepository.Update(member);
            _MemberAccountRepository.Update(account);
            _TopUpOrderRepository.Create(topUpOrder);
            // On success, the bill code is returned in extend, the quick-pay record is linked to
            // the order and a top-up receipt is printed; a printing error is only logged. On
            // failure the popped count is pushed back as in ReceiveCompVolume.
            resultDto.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultDto.status == 1)
            {
                resultDto.extend = topUpOrder.BillCode;
                RemoveCacheList();
                new ShopMerchantCodeService(_WorkContext).LuckPayMentQuickPayEditNew(topUpOrder.Id, topUpOrder.BillCode, (int)OrderTypeEnum.购买优惠券, (int)topUpOrder.Source);
                try
                {
                    var billCode = new TopUpOrderService(_WorkContext).TopUpOrderRePrint(topUpOrder.Id).data;
                    new BusinessService(_WorkContext).MPConsumeCloudPrinting(billCode, TicketTypeEnum.会员充值小票);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("微信优惠券先充值后购买--充值订单--打印小票异常:" + ex.Message, ex);
                }

                if (openQueue == "0")
                {
                    var cardService = new WxCardPackageService(_WorkContext);
                    cardService.UpdateCardPointInfo(member, pointinfoList, level, account);
                }

                resultDto.code = "000000";
                return resultDto;
            }
            else
            {
                resultDto.code = "009902";
                int num2 = num_int + 1;

                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}", num2);

                return resultDto;
            }
        }
        /// <summary>
        /// 小程序领取
        /// </summary>
        /// <returns></returns>
        public ToResultJson MpReceiveConpon(string conponId, string memId)
        {
            // Mini-program receive: same flow as ReceiveCompVolume with wechat false, but without
            // the security password check. The period limit here counts every non-transferred
            // issue of this coupon to the member within the window, not only manual receives. The
            // member-level check comes after both limits.
            var meminfo = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId, true);
            if (meminfo == null || string.IsNullOrWhiteSpace(meminfo.Id))
            {
                return new ToResultJson(0, "009905", "会员信息不存在");
            }

            var memLevel = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == meminfo.LevelID, true);
            if (memLevel == null)
            {
                return new ToResultJson(0, "300101", "会员等级信息不存在");
            }

            var conponModel = _ConponInfoRepository.Find(x => x.Id == conponId && x.IsDelete == 0);
            if (conponModel == null)
            {
                return new ToResultJson(0, "000000", "您领取的优惠券不存在");
            }

            if (conponModel.ValidType == 2)
            {
                var date = DateTimeExtension.ToShortValue(DateTime.Now);
                if (conponModel.ValidEndTime < date)
                {
                    return new ToResultJson(0, "000000", "您领取的优惠券活动已经结束");
                }
            }

            if (conponModel.SendCount >= conponModel.Quota)
            {
                return new ToResultJson(0, "000000", "优惠券发放已结束");
            }

            #region 领取方式

            //总领取次数
            if (conponModel.IsLimitReceiveTotal == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                var totalSends = _ConponSendLogRepository.GetAll(true).Where(x => x.CompID == _WorkContext.CompID && x.ConponID == conponId && x.GetConpunWay == (int)ConponGetConpunWayEnum.会员手动领取 && memId == x.MemID && x.IsTransferred == 0).Count();
                if (totalSends >= conponModel.LimitReceiveTotal)
                {
                    return new ToResultJson(0, "000000", "您的优惠券已达到领取最大限度");
                }
            }

            //时间限制
            if (conponModel.IsLimitReceive == (int)Data.Enums.YesOrNoEnum.Yes)
            {
                var timer = DateTime.Now.AddDays(-conponModel.LimitReceiveDays).ToLongValue();
                var periodSends = _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == conponId && x.MemID == memId && x.SendTime >= timer && x.IsTransferred == 0).Count();
                if (periodSends >= conponModel.LimitReceiveCount)
                {
                    return new ToResultJson(0, "000000", "今日优惠券已达到领取上限");
                }
            }

            if (conponModel.LimitMemLevelWay == 1 && !string.IsNullOrWhiteSpace(conponModel.LimitMemLevel) && !conponModel.LimitMemLevel.Split(',').ToArray().Contains(meminfo.LevelID))
            {
                return new ToResultJson(0, "000000", "当前会员等级不可领取该优惠券");
            }

            var memAccountInfo = _MemberAccountRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.积分领取 && memAccountInfo.Point < conponModel.ReceiveCost)
            {
                return new ToResultJson(0, "000000", "您的积分不够");
            }
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.余额领取 && memAccountInfo.Money < conponModel.ReceiveCost)
            {
                return new ToResultJson(0, "000000", "您的余额不够");
            }
            #endregion

            // queueKey is the same SendConponMQ list used throughout this class. The wait, rebuild
            // and reserve steps match ReceiveCompVolume, with the rebuild written as a single
            // conditional push.
            var queueKey = $"SendConponMQ:{_WorkContext.CompCode}:{conponModel.Id}";
            int tryCount = 1;
            var num = LuckCache.CacheInstance.ListLeftPop(queueKey);
            while (string.IsNullOrWhiteSpace(num))
            {
                tryCount++;
                Thread.Sleep(1000);
                num = LuckCache.CacheInstance.ListLeftPop(queueKey);

                if (tryCount >= 10 && string.IsNullOrWhiteSpace(num))
                {
                    int sendCountTemp = 0;
                    var sendLogList = _ConponSendLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.ConponID == conponModel.Id && p.IsTransferred == 0);
                    if (sendLogList != null && sendLogList.Any())
                    {
                        sendCountTemp = sendLogList.Count();
                    }

                    LuckCache.CacheInstance.ListRightPush<int>(queueKey, conponModel.Quota > sendCountTemp ? conponModel.Quota - sendCountTemp : 0);
                }
            }

            int num_int = 0;
            int.TryParse(num, out num_int);
            if (1 > num_int)
            {
                LuckCache.CacheInstance.ListRightPush<int>(queueKey, num_int);
                return new ToResultJson(0, "000000", "优惠券发送数量不足");
            }
            num_int = num_int - 1;
            LuckCache.CacheInstance.ListRightPush<int>(queueKey, num_int);

            var wxCardTicketService = new WxCardTicketService(_WorkContext);
            var busSvc = new BusinessService(_WorkContext);
            var conponCode = "";
            while (string.IsNullOrWhiteSpace(conponCode))
            {
                conponCode = busSvc.GetVolumeCode();
                if (_ConponSendLogRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ConponCode == conponCode))
                {
                    conponCode = "";
                }
            }

            var conponSendInfo = new ConponSendLog();
            conponSendInfo.Id = IdWorker.Current.nextId();
            conponSendInfo.ConponID = conponModel.Id;
            conponSendInfo.Category = conponModel.Category;
            conponSendInfo.MemID = memId;
            conponSendInfo.State = (int)ConponStateEnum.未使用;
            conponSendInfo.ConponCode = conponCode;
            if (conponModel.DiscountWay == 2)
            {
                Random rd = new Random();
                var minValue = (int)(conponModel.DiscountStartValue * 100);
                var maxValue = (int)(conponModel.DiscountEndValue * 100);
                rd.Next(minValue, maxValue);
                // The random amount is drawn in whole cents with an exclusive upper bound: start
                // 2.00 and end 3.00 give 2.00 to 2.99.
                conponSendInfo.Quota = Convert.ToDecimal(rd.Next(minValue, maxValue)) / 100;
            }
            else
            {
                conponSendInfo.Quota = conponModel.DiscountValue;
            }

            conponSendInfo.OriginalQuota = conponSendInfo.Quota;
            switch (conponModel.ValidType)
            {
                case 1://永久有效
                    conponSendInfo.StartTime = DateTime.MinValue.ToShortValue();
                    conponSendInfo.EndTime = DateTime.MaxValue.ToShortValue();
                    break;
                case 2://固定日期
                    conponSendInfo.StartTime = conponModel.ValidStartTime;
                    conponSendInfo.EndTime = conponModel.ValidEndTime;
                    break;
                case 3://领券当日起【开始】
                    conponSendInfo.StartTime = DateTime.Now.ToShortValue();
                    conponSendInfo.EndTime = DateTime.Now.AddDays(conponModel.ValidDays - 1).ToShortValue();
                    break;
                case 4://领券次日起【开始】
                    conponSendInfo.StartTime = DateTime.Now.AddDays(1).ToShortValue();
                    conponSendInfo.EndTime = DateTime.Now.AddDays(conponModel.ValidDays).ToShortValue();
                    break;
            }
            conponSendInfo.SendTime = DateTime.Now.ToLongValue();
            conponSendInfo.ShopID = _WorkContext.ShopID;
            conponSendInfo.GetConpunWay = (int)ConponGetConpunWayEnum.会员手动领取;
            conponSendInfo.ActivityUseId = "";
            //获取卡券信息
            conponSendInfo.IsCardTicket = wxCardTicketService.GetCacheList().Any(p => p.IsDelete == 0 && p.VolumeID == conponModel.Id) ? (int)Data.Enums.YesOrNoEnum.Yes : (int)Data.Enums.YesOrNoEnum.No;

            conponSendInfo.Create(_WorkContext.User);
            _ConponSendLogRepository.Create(conponSendInfo);

            conponModel.SendCount = 1 + _ConponSendLogRepository.GetAll(true).Where(x => x.ConponID == conponId && x.CompID == _WorkContext.CompID && x.IsTransferred == 0).Count();
            _ConponInfoRepository.Update(conponModel);

            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.余额领取)
            {
                var moneylog = new MoneyLog();
                moneylog.Id = IdWorker.Current.nextId();
                moneylog.BillCode = "";
                moneylog.MemID = memId;
                moneylog.ShopID = _WorkContext.ShopID;
                moneylog.ChangeInfo = I18n.T("会员手动兑换票券余额变动");
                moneylog.ChangeType = (int)MoneyChangeTypeEnum.会员兑换优惠券;
                moneylog.StartMoney = memAccountInfo.Money;
                moneylog.ChangeMoney = conponModel.ReceiveCost * -1;
                moneylog.EndMoney = memAccountInfo.Money = memAccountInfo.Money - conponModel.ReceiveCost;
                moneylog.Create(_WorkContext.User);
                var proValueServicelogList = new Luck.Server.Application.CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
                if (proValueServicelogList != null && proValueServicelogList.Any(p => p.ServiceName == "商家结算"))
                {
                    //获取商家结算系统服务信息
                    WelrelixValueServiceLog serviceModel = proValueServicelogList.FirstOrDefault(p => p.ServiceName == "商家结算" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                    if (serviceModel != null && (serviceModel.IsPermanent == 1 || serviceModel.IsPermanent == 2 || (serviceModel.PassDate > 0 && serviceModel.PassDate.ToDateTimeByLong().ToShortValue() >= DateTime.Now.ToShortValue())))
                    {
                        busSvc.AddMemberBalanceChangesrecord(moneylog.ChangeMoney, moneylog.MemID, moneylog.ShopID, moneylog.ChangeType, moneylog.AccountType, moneylog.Id, moneylog.CreateTime);
                    }
                }

                _MoneyLogRepository.Create(moneylog);
            }

            //积分变动方法
            var pointinfoList = new List<PointLog>();
            if (conponModel.ReceiveMode == (int)ConponReceiveModeEnum.积分领取)
            {
                var point = new PointLog();
                point.Id = IdWorker.Current.nextId();
                point.BillCode = "";
                point.MemID = memId;
                point.ShopID = _WorkContext.ShopID;
                point.ChangeInfo = I18n.T("会员手动兑换票券积分变动");
                point.PointType = (int)PointChangeTypeEnum.会员兑换优惠券;
                point.StartPoint = memAccountInfo.Point;
                point.ChangePoint = conponModel.ReceiveCost * -1;
                point.EndPoint = memAccountInfo.Point = memAccountInfo.Point - conponModel.ReceiveCost;
                point.Create(_WorkContext.User);

                _PointLogRepository.Create(point);
                pointinfoList.Add(point);
            }
            // The balance and points paths match ReceiveCompVolume. The account is updated and all
            // changes go through one commit; on failure the popped value num_int + 1 is pushed
            // back.
            _MemberAccountRepository.Update(memAccountInfo);
            var result = _UnitOfWork.Commit() ? 1 : 0;
            if (result > 0)
            {
                try
                {
                    if (pointinfoList.Count > 0)
                    {
                        new WxCardPackageService(_WorkContext).UpdateCardPointInfo(meminfo, pointinfoList, memLevel, memAccountInfo);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"卡包更新失败：{ex.Message}", ex);
                }

                RemoveCacheList();
            }
            else
            {
                //领取失败，归还一张
                LuckCache.CacheInstance.ListRightPush<int>(queueKey, num_int + 1);
            }

            CreateLog(null, null, ActionsType.Add, "优惠券", "小程序手动领取", (byte)result);
            if (result <= 0)
            {
                return new ToResultJson(0, "000000", "领取失败");
            }
            return new ToResultJson(1, "000000", "领取成功");
        }
        /// <summary>
        /// Company-scoped lookup by id that does not filter on IsDelete, so Update and Delete can
        /// find deleted rows; it returns null when nothing matches.
        /// </summary>
        public Luck.Garvetra.Domain.Entities.ConponInfo GetByID(string id)
        {
            return _ConponInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
        }
        /// <summary>
        /// Filters only by the current shop's ShopID and IsDelete 0, newest first; CompID is not
        /// tested.
        /// </summary>
        public List<Luck.Garvetra.Domain.Entities.ConponInfo> GetByShopID()
        {
            return _ConponInfoRepository.Get(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0, null, true).OrderByDescending(x => x.CreateTime).ToList();
        }
        /// <summary>
        /// Narrows GetByShopID to definitions with UseType 1.
        /// </summary>
        public List<Luck.Garvetra.Domain.Entities.ConponInfo> GetListOnlyOne()
        {
            return GetByShopID().Where(m => m.UseType == 1).ToList();
        }

        /// <summary>
        /// Most listings in this class start here. The query is scoped to the company, and unless
        /// includeDelete is true also to IsDelete 0. It is returned as an IQueryable, so callers'
        /// Where and OrderBy compose into it before it runs.
        /// </summary>
        public IQueryable<Luck.Garvetra.Domain.Entities.ConponInfo> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return _ConponInfoRepository.GetAll(false).Where(p => p.CompID == _WorkContext.CompID);
            }
            return _ConponInfoRepository.GetAll(false).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
        }

        /// <summary>
        /// Removes the company's coupon cache entry, keyed with the lowercased CompCode. It is
        /// called after each successful commit that changes or issues coupons. The SendConponMQ
        /// count lists are separate keys and are not affected.
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove(_WorkContext.CompCode.ToLower() + ":ConponInfo:All");
        }

        public void SendConpon()
        {
        }
        /// <summary>
        /// Builds a JSON-style array of v/t pairs for a selector: a first entry with an empty v and
        /// a placeholder title, then one entry per coupon. Head office (ShopID equal to MShopID)
        /// gets all undeleted company coupons; other shops get only those they created. Example:
        /// two coupons give [placeholder, first, second], with commas only between entries.
        /// </summary>
        public string GetConponList()
        {
            StringBuilder sb = new StringBuilder();

            List<Luck.Garvetra.Domain.Entities.ConponInfo> list = new List<Luck.Garvetra.Domain.Entities.ConponInfo>();
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                list = GetAll().ToList();
            }
            else
            {
                list = GetByShopID();
            }

            //拼接所有字符串
            sb.Append("[");
            sb.Append("{\"v\":\"\",\"t\":\"" + I18n.T("请选择优惠券") + "\" } ");
            if (list != null && list.Count > 0)
            {
                sb.Append(",");
                for (int i = 0; i < list.Count; i++)
                {
                    sb.Append("{\"v\":\"" + list[i].Id + "\",\"t\":\"" + list[i].Title + "\" } ");
                    if (i < list.Count - 1)
                    {
                        sb.Append(",");
                    }
                }
            }
            sb.Append("]");
            return sb.ToString();
        }

        private List<Luck.Garvetra.Domain.Entities.ConponInfo> GetCacheList()
        {
            return GetList();
        }

        /// <summary>
        /// Reads every coupon of the company, deleted ones included, without the IsDelete filter
        /// that GetAll applies.
        /// </summary>
        private List<Luck.Garvetra.Domain.Entities.ConponInfo> GetList()
        {
            return _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }

        /// <summary>
        /// Rebuilds the issuable-count lists for the companies returned by the fixed tbl_complist
        /// query. For each undeleted coupon with SendCount below Quota, the old list is deleted and
        /// Quota minus SendCount is pushed: Quota 100 and SendCount 40 give 60. Coupons at or above
        /// Quota are not touched, so any list they have stays as it is. This rebuild uses the
        /// stored SendCount, while Update and the receive loops count issued rows.
        /// </summary>
        public void SendConponAddRedis()
        {
            var compService = new Luck.Server.Domain.ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            var sqlCmdCompList = @"SELECT * FROM tbl_complist where SystemType=3 and compcode='10000000000' ";
            var complist = compService.Instance.Get<Luck.Server.DTO.CompInfo>(sqlCmdCompList, new { });
            if (complist != null && complist.Any())
            {
                foreach (var itm in complist)
                {
                    var conpons = _ConponInfoRepository.Get(p => p.CompID == itm.ID && p.IsDelete == 0 && p.SendCount < p.Quota, null, true);
                    if (conpons != null && conpons.Any())
                    {
                        foreach (var item in conpons)
                        {
                            //添加队列
                            LuckCache.CacheInstance.KeyDelete($"SendConponMQ:{itm.CompCode}:{item.Id}");
                            int resultBalance = (item.Quota) - (item.SendCount);
                            if (resultBalance > 0)
                            {
                                LuckCache.CacheInstance.ListRightPush<int>($"SendConponMQ:{itm.CompCode}:{item.Id}", resultBalance);
                            }
                        }
                    }
                }
            }
        }
    }
}
