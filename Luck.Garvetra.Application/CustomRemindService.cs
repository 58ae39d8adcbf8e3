/*
 * Manages custom reminders and runs each one as a paged MySQL report over members, stock, orders
 * or custom member fields. Reminder definitions are read through GetAll, which filters a
 * per-company cached list, so GetByID, GetByPaged and GetAllList all read cached data. Create,
 * Update and Delete commit through the unit of work and, on success, clear that cache so the next
 * read reloads it. Each report method looks up the reminder by id, builds a WHERE fragment from
 * its RemindMode and Conditions, and appends ORDER BY and LIMIT before querying through the Dapper
 * helper. When the id does not resolve, the report returns an empty list with total 0.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Needs a ChainWorkContext whose CompID, ShopID, MShopID, CompCode and User scope every query,
    /// cache key and audit entry below.
    /// </summary>
    public class CustomRemindService : ServiceBase
    {

        /// <summary>
        /// Writes and cache reloads of reminder definitions go through this repository.
        /// </summary>
        private readonly ICustomRemindRepository _CustomRemindRepository;
        /// <summary>
        /// Only GetOrderLogPageList uses it, to read the payment rows of each listed order.
        /// </summary>
        private readonly IOrderPaymentRepository _OrderPaymentRepository;
        /// <summary>
        /// Runs the raw SQL of the report methods and returns rows plus a total count.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// 构造函数
        /// </summary>
        public CustomRemindService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Both repositories are built on the same unit of work contexts, so a single
            // _UnitOfWork.Commit persists what they stage.
            _CustomRemindRepository = new CustomRemindRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderPaymentRepository = new OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Report queries use the read connection string, not the unit of work, so they only
            // see data that is already committed.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 获取会员自定义提醒结果，分页数据
        /// </summary>
        public List<RemingMember> GetMemberList(int page, int rows, out int total, string remindId)
        {
            // Starts empty so an unknown remindId returns an empty list rather than null.
            List<RemingMember> list = new List<RemingMember>();
            total = 0;
            var model = GetByID(remindId);
            if (model != null)
            {
                var condition = new StringBuilder();
                // Every report is limited to the current company.
                condition.AppendFormat(" AND m.CompID='{0}' ", _WorkContext.CompID);

                // A shop other than MShopID sees only its own members; when ShopID equals MShopID,
                // members of every shop in the company are listed.
                if (_WorkContext.ShopID != _WorkContext.MShopID)
                {
                    condition.AppendFormat(" AND m.ShopID='{0}' ", _WorkContext.ShopID);
                }

                // Deleted cards and the card numbered '0000' are always excluded.
                condition.Append(" AND ");
                condition.Append(" m.IsDelete = 0");
                condition.Append(" AND ");
                condition.Append(" m.CardID != '0000'");
                // RemindMode picks the column compared: 1 Money, 2 Point, 3 TotalPay, 4 TotalBuy,
                // 5 TotalPoint, 6 RemainingCount, 7 PassDate; any other mode adds no value filter.
                if (model.RemindMode == 1)
                {
                    // Only "<", ">" or "=" is put into the SQL text; any other Conditions value,
                    // including "", falls back to matching a zero balance.
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        // The threshold is sent as the @RemindValue parameter, not spliced into
                        // the text.
                        condition.AppendFormat(" AND a.Money {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND a.Money=0");
                    }
                }

                if (model.RemindMode == 2)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND a.Point {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND a.Point=0");
                    }
                }

                if (model.RemindMode == 3)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND TotalPay {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND TotalPay=0");
                    }
                }

                if (model.RemindMode == 4)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND TotalBuy {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND TotalBuy=0");
                    }
                }

                if (model.RemindMode == 5)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND TotalPoint {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND TotalPoint=0");
                    }
                }

                if (model.RemindMode == 6)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND RemainingCount {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND RemainingCount=0");
                    }
                }

                if (model.RemindMode == 7)
                {
                    // Mode 7 lists cards whose PassDate falls from now up to RemindValue days
                    // ahead: with RemindValue "7", the lower bound is inclusive and the upper
                    // bound, now plus 7 days, is exclusive.
                    DateTime dateTime = DateTime.Now;
                    double days = Convert.ToDouble(model.RemindValue);

                    long currentDate = dateTime.ToShortValue();
                    long compareDate = dateTime.AddDays(days).ToShortValue();
                    condition.Append(" AND ");
                    // A PassDate of 0 is excluded before the range is applied.
                    condition.Append("PassDate != 0");
                    condition.Append(" AND ");
                    condition.AppendFormat("PassDate >= {0}",currentDate);
                    condition.Append(" AND ");
                    condition.AppendFormat("PassDate < {0}",compareDate);
                }

                // Page 0 is treated as page 1; otherwise the offset is (page - 1) * rows, so page
                // 3 with 20 rows gives LIMIT 40, 20.
                string sortPage = string.Format(" ORDER BY m.CardID desc " + " LIMIT {0}, {1} ",
                    page == 0 ? 0 : (page - 1) * rows, rows);

                string sql;

                // SQL_CALC_FOUND_ROWS lets the second statement, SELECT FOUND_ROWS(), return the
                // match count without the LIMIT, which becomes total.
                sql = string.Format(
                    "SELECT SQL_CALC_FOUND_ROWS m.CardID,m.CardName,m.Sex,m.Mobile,l.LevelName,a.Money,\r\na.Point,a.TotalPay,a.TotalBuy,a.TotalPoint,a.TotalCount,m.PassDate,a.RemainingCount\r\nFROM tbl_member_card m\r\nLEFT JOIN tbl_member_level l ON m.LevelID=l.Id AND m.CompID=l.CompID\r\nLEFT JOIN tbl_member_account a ON m.Id=a.MemID AND m.CompID=a.CompID WHERE 1=1 {0} {1}; "
                    + "SELECT FOUND_ROWS() as total;", condition.ToString(), sortPage);
                // The anonymous object binds @RemindValue; when the condition has no @RemindValue,
                // the value is simply unused.
                list = _GarvetraDapperHelper.Instance.GetPaged<RemingMember>(sql, out total, new { RemindValue = model.RemindValue });
            }
            return list;
        }

        /// <summary>
        /// 获取商品自定义提醒结果，分页数据
        /// </summary>
        public List<RemingStock> GetStockPageList(int page, int rows, out int total, string remindId)
        {
            List<RemingStock> list = new List<RemingStock>();
            total = 0;

            var model = GetByID(remindId);
            if (model != null)
            {



                var condition = new StringBuilder();
                // Unlike the member report, stock is always limited to the current shop, whatever
                // MShopID is.
                condition.AppendFormat(" AND g.CompID='{0}' ", _WorkContext.CompID);
                condition.AppendFormat(" AND g.ShopID='{0}' ", _WorkContext.ShopID);
                // The same operator whitelist as the member report; otherwise only zero stock is
                // listed.
                if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                {
                    condition.AppendFormat(" AND StockNum {0} @RemindValue ", model.Conditions);
                }
                else
                {
                    condition.Append(" AND StockNum='0' ");
                }

                // Ascending StockNum puts the lowest stock first.
                string sortPage = string.Format(" ORDER BY s.StockNum "
                                                + " LIMIT {0}, {1} ",
                    page == 0 ? 0 : (page - 1) * rows, rows);
                string sql;

                sql = string.Format(
                    "SELECT SQL_CALC_FOUND_ROWS h.ShopName,g.GoodsCode,g.GoodsName,g.NameCode,s.AveragePrice,s.StockNum FROM tbl_goods g " +
                    " LEFT JOIN tbl_goods_stock s ON s.GoodsID=g.Id LEFT JOIN tbl_shop h ON h.Id=s.ShopId "
                    + "WHERE 1=1 AND g.IsDelete=0 {0} {1}; "
                    + "SELECT FOUND_ROWS() as total; ", condition.ToString(), sortPage);
                list = _GarvetraDapperHelper.Instance.GetPaged<RemingStock>(sql, out total, new { RemindValue = model.RemindValue });
            }
            return list;
        }


        /// <summary>
        /// 获取订单自定义提醒结果，分页数据
        /// </summary>
        public List<RemingOrder> GetOrderLogPageList(int page, int rows, out int total, string remindId)
        {
            List<RemingOrder> list = new List<RemingOrder>();
            total = 0;

            var model = GetByID(remindId);
            if (model != null)
            {

                var condition = new StringBuilder();
                condition.AppendFormat(" AND o.CompID='{0}' ", _WorkContext.CompID);
                condition.AppendFormat(" AND o.ShopID='{0}' ", _WorkContext.ShopID);

                // Mode 1 compares DiscountMoney and mode 2 compares TotalNum; any other mode lists
                // every order of the shop.
                if (model.RemindMode == 1)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND DiscountMoney {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND DiscountMoney=0");
                    }
                }

                if (model.RemindMode == 2)
                {
                    if (model.Conditions.Equals("<") || model.Conditions.Equals(">") || model.Conditions.Equals("="))
                    {
                        condition.AppendFormat(" AND TotalNum {0} @RemindValue", model.Conditions);
                    }
                    else
                    {
                        condition.Append(" AND TotalNum=0");
                    }
                }


                // Newest first by Id; paging follows the same page 0 rule as the other reports.
                string sortPage = string.Format(" ORDER BY o.Id desc " + " LIMIT {0}, {1} ",
                    page == 0 ? 0 : (page - 1) * rows, rows);

                string sql;
                sql = string.Format(
                    "SELECT SQL_CALC_FOUND_ROWS o.Id,o.BillCode,m.CardID,m.CardName,o.CreateTime,o.DiscountMoney,o.TotalNum\r\nFROM tbl_order_log o\r\nLEFT JOIN tbl_member_card m ON o.MemID=m.Id WHERE 1=1 {0} {1}; "
                    + "SELECT FOUND_ROWS() as total;", condition.ToString(), sortPage);
                list = _GarvetraDapperHelper.Instance.GetPaged<RemingOrder>(sql, out total, new { RemindValue = model.RemindValue });
                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Reformats the stored timestamp text by inserting separators at growing
                        // offsets: "12345678901234" becomes "1234-56-78 90:12:34"; a value shorter
                        // than 16 characters makes Insert throw.
                        item.CreateTime = item.CreateTime.ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ")
                            .Insert(13, ":").Insert(16, ":");
                        // One repository query per listed order fetches its payments with
                        // OrderStatus 0 for the current company.
                        var payModel = _OrderPaymentRepository.Get(m =>
                            m.OrderID == item.Id && m.OrderStatus == 0 && m.CompID == _WorkContext.CompID, null, true);

                        // Each payment code maps to its own pay-amount property; codes not listed
                        // are ignored, and a later row with the same code overwrites the earlier
                        // amount.
                        foreach (var orderPayment in payModel)
                        {
                            if (orderPayment.PaymentCode.Equals("001"))
                            {
                                item.CashPay = orderPayment.PayAmount;
                            }
                            else if (orderPayment.PaymentCode.Equals("002"))
                            {
                                item.MoneyPay = orderPayment.PayAmount;
                            }
                            else if (orderPayment.PaymentCode.Equals("003"))
                            {
                                item.PointPay = orderPayment.PayAmount;
                            }
                            else if (orderPayment.PaymentCode.Equals("004"))
                            {
                                item.UnionPay = orderPayment.PayAmount;
                            }
                            else if (orderPayment.PaymentCode.Equals("010"))
                            {
                                item.WechatPay = orderPayment.PayAmount;
                            }
                            else if (orderPayment.PaymentCode.Equals("020"))
                            {
                                item.AliPay = orderPayment.PayAmount;
                            }
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// 获取自定义提醒自定义字段结果，分页数据
        /// </summary>
        public List<object> GetMemberPageList(int page, int rows, out int total, string remindId)
        {
            List<object> list = new List<object>();
            total = 0;
            var model = GetByID(remindId);
            if (model != null)
            {

                // RemindMode holds the id of a custom field for these reminders, not a mode
                // number. If that field cannot be found, customFieldsOutputDto has no Id and no
                // member matches.
                var customFieldsOutputDto = new CustomFieldsService(_WorkContext).GetByID(model.RemindMode.ToString());

                // All three bounds are computed even when Conditions matches none of the cases, so
                // a non-numeric RemindValue throws here regardless.
                DateTime dateTime = DateTime.Now;
                Double days = Convert.ToDouble(model.RemindValue);
                long compareDateAdd = dateTime.AddDays(days).ToShortValue();
                long compareDateMinus = dateTime.AddDays(-days).ToShortValue();
                long currentDate = dateTime.ToShortValue();


                var condition = new StringBuilder();

                // Dashes are stripped from the stored ModelValue before comparison, so a dashed
                // value is compared in the same undashed form as the ToShortValue bounds.
                switch (model.Conditions)
                {
                    // "<" lists members whose field value lies from now through RemindValue days
                    // ahead, both ends inclusive.
                    case "<":
                        condition.AppendFormat(
                            " and replace({0},'-','')>={1} and replace({0},'-','')<={2}",
                            "c.ModelValue", currentDate, compareDateAdd);
                        break;
                    // ">" lists members whose field value is at or before RemindValue days ago.
                    case ">":
                        condition.AppendFormat(
                            " and (replace({0},'-','')<={1}) ",
                            "c.ModelValue", compareDateMinus);
                        break;
                    // "=" lists members whose field value equals the current value; RemindValue is
                    // not used.
                    case "=":
                        condition.AppendFormat(" and replace({0},'-','')={1}",
                            "c.ModelValue", currentDate);
                        break;
                    // Any other operator adds no date filter, so every member holding a value for
                    // this field is listed.
                    default:
                        break;
                }

                string sortPage = string.Format(" ORDER BY b.Id "
                                                + " LIMIT {0}, {1} ",
                    page == 0 ? 0 : (page - 1) * rows, rows);
                string sql;

                // The INNER JOIN keeps only members that have a value row for this custom field
                // with CustomType 1; the result is limited to the current company and shop.
                sql = string.Format("SELECT SQL_CALC_FOUND_ROWS b.Id, b.CardID, b.CardName, b.Sex, b.Mobile, b.LevelID, l.LevelName,c.ModelValue " +
                                    "FROM tbl_member_card b LEFT JOIN tbl_member_level l ON b.LevelID = l.Id INNER JOIN " +
                                    "(select * from tbl_custom_field_value where CompID = {0} AND CustomType= 1 and CustomID='{2}') c ON b.CompID=c.CompID AND b.Id = c.ModelID WHERE " +
                                    " b.IsDelete=0 AND b.CompID = {0} AND b.ShopID = '{1}' {3} {4} ;" +
                                    "SELECT FOUND_ROWS() as total;",
                    _WorkContext.CompID, _WorkContext.ShopID, customFieldsOutputDto.Id,
                    condition.ToString(), sortPage);
                // No parameter object is passed because this statement has no @RemindValue.
                list = _GarvetraDapperHelper.Instance.GetPaged<object>(sql, out total);
            }
            return list;
        }

        /// <summary>
        /// 创建自定义提醒
        /// </summary>
        /// <returns></returns>
        public ToResultJson Create(CustomRemindDto inputDto)
        {
            var model = new CustomRemind();
            // ValueInjecter copies the properties whose names and types match from the DTO into
            // the entity.
            model.InjectFrom(inputDto);
            if (model.Conditions == null)
            {
                // Conditions is stored as "" rather than null.
                model.Conditions = "";
            }
            // The id comes from IdWorker, not from the input DTO.
            model.Id = IdWorker.Current.nextId();
            model.Create(_WorkContext.User);
            // ShopID is set after model.Create, so the reminder always belongs to the current shop
            // whatever the DTO carried.
            model.ShopID = _WorkContext.ShopID;

            _CustomRemindRepository.Create(model);
            // The commit result becomes 1 or 0 so the same value can be logged as a byte and
            // tested for the response.
            var result = _UnitOfWork.Commit() ? 1 : 0;
            // The audit entry is written whether or not the commit succeeded, carrying its result.
            CreateLog(null, model, ActionsType.Add, I18n.T("自定义提醒"), $"创建自定义提醒", (byte)result);

            if (result == 1)
            {
                // The cache is cleared only after a successful commit, so a failed write leaves
                // cached data unchanged.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更新自定义提醒
        /// </summary>
        /// <returns></returns>
        public ToResultJson Update(CustomRemindDto inputDto)
        {
            // GetByID searches only non-deleted reminders of the company and returns null when
            // none matches.
            var model = GetByID(inputDto.Id);
            // oldModel is taken before any field changes and goes to CreateLog as the before
            // state, with the updated model as the after state.
            var oldModel = model.DeepCopyByReflect();
            //从参数实体更新到数据实体中
            model.RemindMode = inputDto.RemindMode;
            model.Title = inputDto.Title;
            if (inputDto.Conditions != null)
            {
                model.Conditions = inputDto.Conditions;
            }
            else
            {
                model.Conditions = "";

            }

            model.RemindValue = inputDto.RemindValue;
            model.Modify(_WorkContext.User);
            //持久化到数据库
            _CustomRemindRepository.Update(model);
            var result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, model, ActionsType.Update, I18n.T("自定义提醒"), $"修改自定义提醒", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }

            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除自定义提醒
        /// </summary>
        public ToResultJson Delete(string id)
        {
            // The reminder must exist and not already be deleted, since GetByID returns null
            // otherwise.
            var model = GetByID(id);
            model.Remove(_WorkContext.User);
            // The removed entity is written back with Update rather than deleted; GetAll then
            // leaves it out because it filters on IsDelete == 0.
            _CustomRemindRepository.Update(model);
            var result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Delete, I18n.T("自定义提醒"), $"删除自定义提醒", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }


        /// <summary>
        /// 获取自定义提醒分页数据
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">分页数</param>
        /// <param name="remindType">提醒类型</param>
        /// <param name="total">总行数</param>
        /// <returns></returns>
        public List<CustomRemindDto> GetByPaged(int page, int rows, int remindType, out int total)
        {
            // remindType 0 returns every non-deleted reminder of the company across all shops; any
            // other value limits the result to that type and the current shop.
            var query = remindType != 0 ? GetAll().Where(p => p.RemindType == remindType && p.ShopID == _WorkContext.ShopID) : GetAll();
            //查询记录数
            total = query.Count();
            // Unlike the reports, page 0 gives Skip(-rows), which LINQ treats as skipping nothing.
            var list = query.Skip((page - 1) * rows).Take(rows).Select(p => new CustomRemindDto()
            {
                Id = p.Id,
                Conditions = p.Conditions,
                RemindMode = p.RemindMode,
                RemindType = p.RemindType,
                RemindValue = p.RemindValue,
                Title = p.Title
            }).ToList();
            return list;
        }
        /// <summary>
        /// 根据ID获取自定义提醒
        /// </summary>
        /// <param name="id">ID</param>
        public CustomRemind GetByID(string id)
        {
            // Searches the cached, non-deleted list, so a newly created reminder appears only
            // after RemoveCacheList has cleared the cache.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }


        /// <summary>
        /// 获取所有自定义提醒
        /// </summary>
        public List<CustomRemind> GetAllList()
        {
            // Only reminders of the current shop are considered.
            var _OrderBaseCustomRemindQuery =  GetAll().Where(m => m.ShopID == _WorkContext.ShopID);

            List<CustomRemind> customRemindList = new List<CustomRemind>();
            
            foreach (var customRemind in _OrderBaseCustomRemindQuery)
            {
                // Reminders of type 4 are returned only when their schedule matches the current
                // time; every other type is always returned.
                if (customRemind.RemindType == 4)
                {
                    DateTime date = DateTime.Now;
                    // A type 4 reminder whose RemindMode is not 1 to 4 is never returned.
                    switch (customRemind.RemindMode)
                    {
                        case 1:
                        {
                            // Mode 1 holds one date and time; the reminder is active from one
                            // second before it until one day after it, both ends exclusive, so a
                            // value at midnight covers that whole day.
                            if (DateTime.TryParse(customRemind.Conditions, out var time))
                            {
                           
                                var time1 = time - TimeSpan.FromSeconds(1);
                                var time2 = time + TimeSpan.FromDays(1);
                                if (time1 < date && date < time2)
                                {
                                    customRemindList.Add(customRemind);
                                }
                            }
                            break;
                        }
                        case 2:
                        {


                            // Mode 2 holds "start,end"; the end is pushed one day later so the
                            // whole end day is included.
                            string[] splitStr = customRemind.Conditions.Split(',');
                            if (splitStr.Length == 2)
                            {
                                if (DateTime.TryParse(splitStr[0], out var time1) &&
                                    DateTime.TryParse(splitStr[1], out var time2))
                                {
                                    time2 = time2 + TimeSpan.FromDays(1);
                                    if (time1 < date && date < time2)
                                    {
                                        customRemindList.Add(customRemind);
                                    }
                                }
                                else
                                {
                                    // When parsing fails, the reminder is left out and its
                                    // RemindValue is replaced with the localized error text.
                                    customRemind.RemindValue = I18n.T("时间参数错误请联系管理员！");
                                }
                            }
                            else
                            {
                                customRemind.RemindValue = I18n.T("时间参数错误请联系管理员！");
                            }
                            break;
                        }
                        case 3:
                        {
                            // DayOfWeek gives Sunday as 0, so it is remapped to 7 to match weekday
                            // numbers 1 (Monday) through 7 (Sunday): Conditions "1,3,5" fires on
                            // Monday, Wednesday and Friday.
                            var index = (int)DateTime.Today.DayOfWeek;
                            if (index == 0)
                            {
                                index = 7;
                            }

                            string today = index.ToString();
                            if (customRemind.Conditions.Split(',').Contains(today))
                            {
                                customRemindList.Add(customRemind);
                            }

                            break;
                        }
                        case 4:
                        {
                            string[] splitStr = customRemind.Conditions.Split(',');
                            // Mode 4 holds days of the month, such as "1,15"; Day.ToString has no
                            // leading zero, so an entry like "05" never matches.
                            string today = DateTime.Today.Day.ToString();
                            if (splitStr.Contains(today))
                            {
                                customRemindList.Add(customRemind);
                            }

                            break;
                        }
                    }
                }
                else
                {
                    customRemindList.Add(customRemind);
                }
                
            }

            return customRemindList;
        }


        /// <summary>
        /// 获取所有
        /// </summary>
        /// <param name="includeDelete">是否包含已删除</param>
        public List<CustomRemind> GetAll(bool includeDelete = false)
        {
            // includeDelete returns the cached list itself, including soft-deleted reminders.
            if (includeDelete)
            {
                return GetCacheList();
            }
            // ToList builds a new list holding the non-deleted reminders.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }



        #region 二级缓存
        /// <summary>
        /// 清除列表缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key combines the lowercased company code with a fixed suffix, so clearing it
            // affects only the current company.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:CustomRemind:All");
        }


        /// <summary>
        /// 获取所有列表缓存
        /// </summary>
        /// <returns></returns>
        private List<CustomRemind> GetCacheList()
        {
            // When the key has no entry, the loader reads every reminder of the company, deleted
            // ones included, and that list is what GetAll filters.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:CustomRemind:All",
                () => _CustomRemindRepository.Get(p => p.CompID == _WorkContext.CompID, null, false).ToList());
        }
        #endregion

    }
}
