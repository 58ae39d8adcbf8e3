/*
 * Keeps cargo-flow bills in tbl_cargolist_log, with their line items in tbl_cargolist_detail, and
 * moves stock in tbl_goods_stock when a bill's state calls for it. Reads go through a helper built
 * on the read connection string, and the results are filled in with shop and user names looked up
 * from ShopInfoService and MasterService. Create, Update and Apply each open their own
 * MySqlConnection on the write connection string, run all their statements inside one transaction,
 * and lock the rows they change with SELECT ... FOR UPDATE. ListType 3 bills deduct stock from
 * OutShop when created and give it back when rejected. ListType 4 bills add stock to InShop when
 * approved. FormOrderID links a bill to the bill it was made from, and Apply follows these links
 * to change the status of the earlier bills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Dapper;
using System.Net.Sockets;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using IdWorker = Luck.Garvetra.Core.IdWorker;
using System.Data;
using Luck.Common.Core;
using MySql.Data.MySqlClient;
using Luck.Server.DTO;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;
using System.IO;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service for the four ListType kinds of cargo bill (1 to 4), which Create maps to the
    /// WantCargo, Allocation, Delivery and ReturnGoods bill-code types. Company and shop scoping
    /// come from the ChainWorkContext passed to the base class.
    /// </summary>
    public class CargoFlowService : ServiceBase
    {
        /// <summary>
        /// Dapper helper on ReadConnectString, used for every query that runs outside a
        /// transaction: list, detail lookup, duplicate-source check and export filtering.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;

        public CargoFlowService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
        }

        /// <summary>
        /// Escapes a string for use inside a single-quoted SQL literal with
        /// MySqlHelper.EscapeString and passes null through unchanged. Every value from the caller
        /// that is put into quotes in this class goes through here first.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Returns one page of bill headers for a ListType, newest CreateTime first, and sets total
        /// to the number of matching rows before paging. Each filter is appended as an " AND ..."
        /// clause after the "WHERE 1=1" placeholder, so any subset of filters gives valid SQL.
        /// </summary>
        public List<CargoFlowOutputDto> GetListByPaged(int page, int rows, CargoFlowSearchDto inputDto, out int total)
        {
            StringBuilder _builder = new StringBuilder();
            // STime and ETime are inclusive bounds on CreateTime, compared as numbers. A value of
            // 0 or less turns that bound off.
            if (inputDto.STime > 0 && inputDto.STime > 0)
            {
                _builder.AppendFormat(" AND CreateTime>={0}", inputDto.STime);
            }
            if (inputDto.ETime > 0 && inputDto.ETime > 0)
            {
                _builder.AppendFormat(" AND CreateTime<={0}", inputDto.ETime);
            }

            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
                _builder.AppendFormat(" AND BillCode='{0}'", EscapeSql(inputDto.BillCode));
            }

            // A user whose ShopID differs from MShopID only sees bills their shop created, plus
            // approved (ApplyStatus=1) bills where their shop is InShop or OutShop. In that case
            // the caller's InShop and OutShop filters are ignored.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                _builder.AppendFormat(" AND (ShopID='{0}' OR (InShop='{0}' AND `ApplyStatus`=1) OR (OutShop='{0}' AND `ApplyStatus`=1)) ", _WorkContext.ShopID);
            }
            else
            {
                // Only a user whose ShopID equals MShopID may filter freely by incoming or
                // outgoing shop.
                if (!string.IsNullOrEmpty(inputDto.InShop))
                {
                    _builder.AppendFormat(" AND InShop='{0}'", EscapeSql(inputDto.InShop));
                }
                if (!string.IsNullOrEmpty(inputDto.OutShop))
                {
                    _builder.AppendFormat(" AND OutShop='{0}'", EscapeSql(inputDto.OutShop));
                }
            }
            if (!string.IsNullOrEmpty(inputDto.ApplyStatus))
            {
                _builder.AppendFormat(" AND ApplyStatus='{0}'", EscapeSql(inputDto.ApplyStatus));
            }
            if (!string.IsNullOrEmpty(inputDto.Status))
            {
                _builder.AppendFormat(" AND Status='{0}'", EscapeSql(inputDto.Status));
            }
            // Company and ListType are always applied, so results never mix companies or bill
            // kinds.
            _builder.AppendFormat(" AND CompID={0} AND ListType={1}", this._WorkContext.CompID, inputDto.ListType);
            // Page 0 and page 1 both start at offset 0. For example, page 3 with rows 20 gives
            // "LIMIT 40, 20", which is rows 41 to 60.
            string pagestr = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS makes the following SELECT FOUND_ROWS() report the count without
            // the LIMIT. Both statements are sent as one batch and GetPaged reads the second
            // result set into total.
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS *
FROM tbl_cargolist_log WHERE 1=1 {0}  ORDER BY CreateTime DESC {1};  SELECT FOUND_ROWS() as total;", _builder.ToString(), pagestr);
            // total is filled whatever the outcome. The name enrichment below runs only when at
            // least one row came back.
            var outputDto = this._GarvetraDapperHelper.Instance.GetPaged<CargoFlowOutputDto>(sql, out total);
            if (outputDto != null && outputDto.Count > 0)
            {
                // All shops and all masters are loaded once per call and matched in memory,
                // instead of joining in SQL. A name stays unset when no shop or master has the
                // matching Id.
                ShopInfoService _ShopInfoService = new ShopInfoService(this._WorkContext);
                MasterService _MasterService = new MasterService(this._WorkContext);
                List<ShopInfo> shopInfos = _ShopInfoService.GetAll(false);
                List<Master> masters = _MasterService.GetAll(false);
                foreach (var item in outputDto)
                {
                    // Find is a linear scan, so enrichment costs about rows × (shops + masters)
                    // comparisons for each page.
                    var sb = shopInfos.Find(x => x.Id == item.InShop);
                    if (sb != null) { item.InShopName = sb.ShopName; }
                    var so = shopInfos.Find(x => x.Id == item.OutShop);
                    if (so != null) { item.OutShopName = so.ShopName; }
                    var app = masters.Find(x => x.Id == item.ApplyUid);
                    if (app != null) { item.ApplyUName = app.UserName; }
                    var crt = masters.Find(x => x.Id == item.CreateUid);
                    if (crt != null) { item.CreateName = crt.UserName; }
                }
            }
            return outputDto;
        }

        /// <summary>
        /// Loads one bill, matched by either Id or BillCode, together with its detail lines, goods
        /// and spec data. The type argument narrows which bills qualify. The result wraps the
        /// model, and the model is null when nothing matched, which still returns success.
        /// </summary>
        public ToResultJson GetModel(string id, string type)
        {
            // Default query for a null, empty or unrecognised type: any bill of the company whose
            // Id or BillCode equals the argument.
            string sql = string.Format(@"SELECT * FROM tbl_cargolist_log WHERE CompID={1} AND (Id='{0}' OR BillCode='{0}')", EscapeSql(id), this._WorkContext.CompID);
            // type "1" accepts only approved, open (Status 0), unexpired (VldTime later than now)
            // bills of ListType 1 or 2. type "2" applies the same checks to ListType 3 bills.
            // These are the bills that can be used as the source of a new bill.
            if (!string.IsNullOrEmpty(type))
            {
                if ("1".Equals(type))
                {//判断是否能查看已发货的
                    sql = string.Format(@"SELECT * FROM tbl_cargolist_log WHERE CompID={1} AND (Id='{0}' OR BillCode='{0}') AND `ApplyStatus`=1 AND `Status`=0 AND VldTime>{2} AND ListType IN(1,2)", EscapeSql(id), _WorkContext.CompID, DateTime.Now.ToLongValue());
                }
                else if ("2".Equals(type))
                {//判断是不是已发货且是否已经有退货
                    sql = string.Format(@"SELECT * FROM tbl_cargolist_log WHERE CompID={1} AND (Id='{0}' OR BillCode='{0}') AND `ApplyStatus`=1 AND `Status`=0 AND VldTime>{2} AND ListType=3", EscapeSql(id), _WorkContext.CompID, DateTime.Now.ToLongValue());
                }
            }
            // Single returns at most one bill. If an Id and a BillCode both happen to match the
            // argument, only one of them is used.
            var model = _GarvetraDapperHelper.Instance.Single<CargoFlowDto>(sql);
            if (model != null)
            {
                // Return check for type "2": a ListType 4 bill whose FormOrderID is this bill and
                // whose ApplyStatus is 0 or 1 blocks the lookup with 330008. A rejected return
                // (ApplyStatus 2), or no return at all, lets it through.
                if (!string.IsNullOrEmpty(type) && "2".Equals(type))
                {
                    sql = string.Format(@"SELECT * FROM tbl_cargolist_log WHERE CompID={1} AND FormOrderID='{0}' AND ListType=4", model.Id, _WorkContext.CompID);
                    var rs = _GarvetraDapperHelper.Instance.Single<CargoFlowDto>(sql);
                    if (rs != null)
                    {
                        if (rs.ApplyStatus == 0 || rs.ApplyStatus == 1)
                        {
                            return new ToResultJson(0, "330008");
                        }
                    }
                }
                // Same in-memory name enrichment as the list methods, here for a single model.
                ShopInfoService _ShopInfoService = new ShopInfoService(this._WorkContext);
                MasterService _MasterService = new MasterService(this._WorkContext);
                List<ShopInfo> shopInfos = _ShopInfoService.GetAll(false);
                List<Master> masters = _MasterService.GetAll(false);
                var sb = shopInfos.Find(x => x.Id == model.InShop);
                if (sb != null) { model.InShopName = sb.ShopName; }
                var so = shopInfos.Find(x => x.Id == model.OutShop);
                if (so != null) { model.OutShopName = so.ShopName; }
                var app = masters.Find(x => x.Id == model.ApplyUid);
                if (app != null) { model.ApplyUName = app.UserName; }
                var crt = masters.Find(x => x.Id == model.CreateUid);
                if (crt != null) { model.CreateName = crt.UserName; }

                // Detail lines are linked to the header by OrderID and are also scoped by CompID.
                model.Details = _GarvetraDapperHelper.Instance.Get<CargoFlowDetail>(string.Format(@"SELECT * FROM tbl_cargolist_detail WHERE OrderID='{0}' AND CompID={1}", model.Id,_WorkContext.CompID));
                if (model.Details != null && model.Details.Count > 0)
                {
                    // Goods and spec ids are collected from the lines so that each table is
                    // queried once with an IN list, not once per line.
                    var ids = model.Details.Where(x => !string.IsNullOrEmpty(x.GoodsID)).Select(x => x.GoodsID).ToList();
                    var specsids = model.Details.Where(x => !string.IsNullOrEmpty(x.SpecsId)).Select(x => x.SpecsId).ToList();
                    // Each id is escaped and the ids are joined with "','" inside one quoted IN
                    // list. For example, ids A and B become IN('A','B').
                    var goods = _GarvetraDapperHelper.Instance.Get<GoodsInfo>(string.Format("SELECT * FROM tbl_goods WHERE Id IN('{0}') AND CompID='{1}'", ids.Select(x => EscapeSql(x)).Join("','"), this._WorkContext.CompID));
                    var specs = new List<GoodsSpecs>();
                    // The spec query runs only when at least one line has a SpecsId. Otherwise
                    // specs stays an empty list, so the Find below simply returns null.
                    if (specsids != null && specsids.Count > 0)
                    {
                        specs = _GarvetraDapperHelper.Instance.Get<GoodsSpecs>(string.Format("SELECT * FROM tbl_goods_specs WHERE Id IN('{0}') AND CompID='{1}'", specsids.Select(x => EscapeSql(x)).Join("','"), this._WorkContext.CompID));
                    }
                    GoodsSpecsService _GoodsSpecsService = new GoodsSpecsService(_WorkContext);
                    foreach (var item in model.Details)
                    {
                        var rs = goods.Find(x => x.Id == item.GoodsID);
                        if (rs != null)
                        {
                            item.GoodsCode = rs.GoodsCode;
                            item.GoodsName = rs.GoodsName;
                            item.SpecsName = rs.SpecsName;
                            item.MeasureUnit = rs.MeasureUnit;
                            item.IsWeighable = rs.IsWeighable;
                        }
                        // When a spec row exists, its formatted detail string replaces the
                        // SpecsName copied from the goods row just above, so the spec name wins
                        // over the goods-level one.
                        var _specs = specs.Find(x => x.Id == item.SpecsId);
                        if (_specs != null)
                        {
                            item.SpecsNo = _specs.SpecsNo;
                            item.SpecsName = _GoodsSpecsService.GetSpecsDetailStr(_specs.SpecsDetail);
                        }
                    }
                }
            }
            // Reached both when the bill was found and when it was not. Callers must check the
            // returned data for null.
            return new ToResultJson(1, "000000", "操作成功", model);
        }

        /// <summary>
        /// Inserts a new bill with its detail lines in one transaction. For ListType 3 it also
        /// locks and deducts stock at OutShop for each line and writes a change log. The header is
        /// inserted last, so its GoodsCount and GoodsAmount already hold the totals summed from the
        /// lines.
        /// </summary>
        public ToResultJson Create(CargoFlowInputDto inputDto)
        {
            // Writes use their own connection on ConnectString so that the stock locks, detail
            // inserts and header insert all share iTransaction.
            using (MySqlConnection connection = new MySqlConnection(_WorkContext.ConnectString))
            {
                connection.Open();
                IDbTransaction iTransaction = connection.BeginTransaction();
                try
                {
                    CargolistLog model = new CargolistLog();
                    // The new bill Id also seeds the bill code, and detail rows store it as
                    // OrderID.
                    model.Id = IdWorker.Current.nextId().ToLong();
                    // A ListType outside 1 to 4 leaves BillCode unset but is still inserted.
                    switch (inputDto.ListType)
                    {
                        case 1:
                            model.BillCode = SingleNumGenerator.AutoGenerateBillCode("" + model.Id, BillTypeEnum.WantCargo);
                            break;
                        case 2:
                            model.BillCode = SingleNumGenerator.AutoGenerateBillCode("" + model.Id, BillTypeEnum.Allocation);
                            break;
                        case 3:
                            model.BillCode = SingleNumGenerator.AutoGenerateBillCode("" + model.Id, BillTypeEnum.Delivery);
                            break;
                        case 4:
                            model.BillCode = SingleNumGenerator.AutoGenerateBillCode("" + model.Id, BillTypeEnum.ReturnGoods);
                            break;
                    }
                    model.ListType = inputDto.ListType;
                    model.ShopID = _WorkContext.ShopID;
                    model.InShop = inputDto.InShop;
                    model.OutShop = inputDto.OutShop;
                    // A bill whose two shops are the same is refused with 330006 before anything
                    // is written.
                    if (model.InShop == model.OutShop) { return new ToResultJson(0, "330006"); }
                    // Permission rules for ListTypes 1 to 3: without the edit permission for that
                    // side, InShop must be the user's own ShopID and OutShop must be MShopID. A
                    // failure on either side returns 330005. ListType 4 has no shop-permission
                    // check here.
                    if (model.ListType == 1)
                    {
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.wantcargolist.editwantshop") && model.InShop != _WorkContext.ShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.wantcargolist.editsendshop") && model.OutShop != _WorkContext.MShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                    }
                    else if (model.ListType == 2)
                    {
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.allocationlist.editinshop") && model.InShop != _WorkContext.ShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.allocationlist.editoutshop") && model.OutShop != _WorkContext.MShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                    }
                    else if (model.ListType == 3)
                    {
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.deliverylist.editinshop") && model.InShop != _WorkContext.ShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.deliverylist.editoutshop") && model.OutShop != _WorkContext.MShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                    }

                    // A new bill starts with Status 0 and ApplyStatus 0. GoodsCount and
                    // GoodsAmount start at 0 and are added to per line below.
                    model.VldTime = inputDto.VldTime;
                    model.Remark = inputDto.Remark;
                    model.Status = 0;
                    model.FormOrderID = inputDto.FormOrderID;
                    model.FormOrderCode = inputDto.FormOrderCode;
                    model.GoodsCount = 0;
                    model.GoodsAmount = 0;
                    model.CreateTime = DateTime.Now.ToLongValue();
                    model.CreateUid = _WorkContext.UID;
                    model.CompID = _WorkContext.CompID;
                    model.ApplyStatus = 0;

                    // Only one live bill may come from a given source. Any bill of the company
                    // with the same FormOrderID and an ApplyStatus other than 2 (rejected) causes
                    // 330008.
                    if (inputDto.FormOrderID != null && inputDto.FormOrderID > 0)
                    {
                        var rs = _GarvetraDapperHelper.Instance.Single<CargoFlowDto>($"SELECT * FROM tbl_cargolist_log WHERE CompID={this._WorkContext.CompID} AND FormOrderID='{model.FormOrderID}' AND `ApplyStatus`!=2 ");
                        if (rs != null)
                        {
                            return new ToResultJson(0, "330008");
                        }
                    }

                    // Spec rows are fetched once up front. They are used only to append spec text
                    // to the goods name in the out-of-stock message.
                    if (inputDto.Details != null && inputDto.Details.Count > 0)
                    {
                        GoodsSpecsService _GoodsSpecsService = new GoodsSpecsService(_WorkContext);
                        // Lines without a SpecsId are left out, so the spec query runs only when
                        // at least one line names a spec.
                        var specsids = inputDto.Details.Where(x => !string.IsNullOrEmpty(x.SpecsId)).Select(x => x.SpecsId).ToList();
                        var specs = new List<GoodsSpecs>();
                        if (specsids != null && specsids.Count > 0)
                        {
                            specs = _GarvetraDapperHelper.Instance.Get<GoodsSpecs>(string.Format("SELECT * FROM tbl_goods_specs WHERE Id IN('{0}') AND CompID='{1}'", specsids.Select(x => EscapeSql(x)).Join("','"), this._WorkContext.CompID));
                        }
                        foreach (var item in inputDto.Details)
                        {
                            // A line with Num of zero or less stops creation with 330004, and the
                            // method returns before Commit.
                            if (item.Num <= 0) { return new ToResultJson(0, "330004"); }
                            CargolistDetail _detail = new CargolistDetail();
                            _detail.Id = IdWorker.Current.nextId().ToLong();
                            _detail.CompID = this._WorkContext.CompID;
                            _detail.GoodsCode = item.GoodsCode;
                            _detail.GoodsID = item.GoodsID;
                            _detail.GoodsName = item.GoodsName;
                            _detail.Num = item.Num;
                            _detail.OrderCode = model.BillCode;
                            _detail.OrderID = model.Id;
                            _detail.Price = item.Price;
                            _detail.SpecsId = item.SpecsId;
                            // Line amount is Num × Price rounded to 2 decimals with
                            // decimal.Round's default banker's rounding. For example, Num 3 and
                            // Price 1.335 give 4.005, which rounds to 4.00.
                            _detail.SumAmount = decimal.Round(item.Num * item.Price, 2);
                            connection.Execute(_detail.GetInsertSql("tbl_cargolist_detail", "Id=" + _detail.Id, true), null, iTransaction);
                            // The header totals are summed from the lines: GoodsCount adds Num and
                            // GoodsAmount adds the rounded SumAmount.
                            model.GoodsCount += item.Num;
                            model.GoodsAmount += _detail.SumAmount;

                            #region 出库单新建时直接判断库存是否足够。并做锁定
                            // Stock handling applies to ListType 3 only. The deduction happens at
                            // creation, not at approval, and Apply gives it back if the bill is
                            // rejected.
                            if (model.ListType == 3)
                            {
                                // The stock row is keyed by company, goods and OutShop, and also
                                // by SpecsId when the line has one. A line without a spec matches
                                // whatever stock row comes first for that goods and shop.
                                string sql = $"SELECT * FROM tbl_goods_stock WHERE CompID={this._WorkContext.CompID} AND GoodsID='{EscapeSql(item.GoodsID)}' AND ShopID='{EscapeSql(model.OutShop)}'";
                                if (!string.IsNullOrEmpty(item.SpecsId))
                                {
                                    sql += $" AND SpecsId='{EscapeSql(item.SpecsId)}'";
                                }
                                // FOR UPDATE locks the stock row until Commit or Rollback, so two
                                // concurrent deliveries cannot both read the same StockNum and
                                // over-deduct.
                                sql += "  FOR UPDATE;";
                                var _goodsstock = connection.Query<GoodsStock>(sql, null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                                // A missing stock row, or less stock than requested, rolls back
                                // the whole bill, including lines already inserted.
                                if (_goodsstock == null || _goodsstock.StockNum < item.Num)
                                {
                                    if (!string.IsNullOrEmpty(_detail.SpecsId))
                                    {
                                        var sp = specs.Find(x => x.Id == item.SpecsId);
                                        if (sp != null)
                                        {
                                            _detail.GoodsName = _detail.GoodsName + _GoodsSpecsService.GetSpecsDetailStr(sp.SpecsDetail);
                                        }
                                    }
                                    // The error text is the goods name, with the spec string
                                    // appended when the spec is known, followed by the
                                    // out-of-stock text.
                                    iTransaction.Rollback();
                                    return new ToResultJson(0, "300209", _detail.GoodsName + "库存不足");

                                }
                                // The change log is built before StockNum is decremented, so
                                // OldQty holds the value before the change. For example, stock 10
                                // and Num 4 give OldQty 10, ChangeQty -4 and NewQty 6.
                                GoodsStockChangeLog model1 = new GoodsStockChangeLog
                                {
                                    ActionType = (int)StockChangeTypeEnum.DeliveryOut,
                                    Id = Core.IdWorker.Current.nextId(),
                                    BatchCode = "",
                                    BillCode = model.BillCode,
                                    OldQty = _goodsstock.StockNum,
                                    ChangeQty = item.Num * -1,
                                    NewQty = _goodsstock.StockNum - item.Num,
                                    ChangeShopID = model.OutShop,
                                    ShopID = model.OutShop,
                                    Remark = "出库单扣除库存".T("zh_CN"),
                                    CompID = _WorkContext.CompID,
                                    GoodsID = _detail.GoodsID,
                                    GoodsName = _detail.GoodsName,
                                    GoodsCode = _detail.GoodsCode,
                                    SpecsId = item.SpecsId
                                };
                                model1.Create(this._WorkContext.User);
                                // The in-memory stock is decremented first, and then only the
                                // StockNum column is written back to the locked row.
                                _goodsstock.StockNum -= item.Num;
                                connection.Execute(_goodsstock.GetUpdateSql("tbl_goods_stock", "Id='" + _goodsstock.Id + "'", "StockNum"), null, iTransaction);
                                connection.Execute(model1.GetInsertSql("tbl_goods_stock_change_log", "Id=" + model1.Id, true), null, iTransaction);
                            }
                            #endregion


                        }
                    }
                    // The header goes in after all lines, so the totals stored are the ones
                    // accumulated above.
                    connection.Execute(model.GetInsertSql("tbl_cargolist_log", "Id=" + model.Id, true), null, iTransaction);
                    iTransaction.Commit();
                    return new ToResultJson(1, "000000");
                }
                catch (Exception ex)
                {
                    // Any exception is logged with its message and stack and rolls back everything
                    // in this bill, including stock changes, then returns 009902.
                    LoggerHelper.Error(ex.Message, ex);
                    iTransaction.Rollback();
                    return new ToResultJson(0, "009902");
                }
            }
        }

        /// <summary>
        /// Edits the shops, validity, remark and lines of a ListType 1 or 2 bill. Lines are
        /// replaced wholesale and the totals are recomputed. No stock is touched, and BillCode,
        /// ListType, Status and ApplyStatus stay unchanged.
        /// </summary>
        public ToResultJson Update(CargoFlowInputDto inputDto)
        {
            // The ListType in the request is checked first, and the stored ListType is checked
            // again after loading, so a ListType 3 or 4 bill cannot be edited by sending a
            // different type.
            if (inputDto.ListType == 3 || inputDto.ListType == 4)
            {
                return new ToResultJson(0, "330001");
            }
            using (MySqlConnection connection = new MySqlConnection(_WorkContext.ConnectString))
            {
                connection.Open();
                IDbTransaction iTransaction = connection.BeginTransaction();
                try
                {
                    // Locks the header row for the rest of the transaction so that a concurrent
                    // Apply or Update waits.
                    string sql = string.Format("SELECT * FROM tbl_cargolist_log WHERE Id='{0}' AND CompID={1} FOR UPDATE;", inputDto.Id, _WorkContext.CompID);
                    var model = connection.Query<CargolistLog>(sql, null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                    if (model == null)
                    {
                        iTransaction.Rollback();
                        return new ToResultJson(0, "009903");
                    }
                    // The stored ListType decides whether editing is allowed and which permission
                    // rules apply below.
                    if (model.ListType == 3 || model.ListType == 4)
                    {
                        iTransaction.Rollback();
                        return new ToResultJson(0, "330001");
                    }
                    // The new shops overwrite the loaded model before validation, and the
                    // same-shop and permission checks as in Create follow.
                    model.InShop = inputDto.InShop;
                    model.OutShop = inputDto.OutShop;
                    if (model.InShop == model.OutShop) { return new ToResultJson(0, "330006"); }

                    if (model.ListType == 1)
                    {
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.wantcargolist.editwantshop") && model.InShop != _WorkContext.ShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.wantcargolist.editsendshop") && model.OutShop != _WorkContext.MShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                    }
                    else if (model.ListType == 2)
                    {
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.allocationlist.editinshop") && model.InShop != _WorkContext.ShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                        if (!_WorkContext.RolePermissions.Contains("goods.cargoflow.allocationlist.editoutshop") && model.OutShop != _WorkContext.MShopID)
                        {
                            return new ToResultJson(0, "330005");
                        }
                    }
                    // Totals are reset here and rebuilt from the incoming lines, since all
                    // existing lines are about to be deleted.
                    model.VldTime = inputDto.VldTime;
                    model.Remark = inputDto.Remark;
                    model.GoodsCount = 0;
                    model.GoodsAmount = 0;
                    // Every existing detail line of the bill is deleted. If Details is null or
                    // empty, the bill ends up with no lines and zero totals.
                    connection.Execute($"DELETE FROM tbl_cargolist_detail WHERE OrderID='{model.Id}' AND CompID={this._WorkContext.CompID};", null, iTransaction);

                    if (inputDto.Details != null && inputDto.Details.Count > 0)
                    {
                        foreach (var item in inputDto.Details)
                        {
                            // A non-positive quantity stops the update with 330004 before Commit.
                            if (item.Num <= 0) { return new ToResultJson(0, "330004"); }
                            CargolistDetail _detail = new CargolistDetail();
                            _detail.Id = IdWorker.Current.nextId().ToLong();
                            _detail.CompID = this._WorkContext.CompID;
                            _detail.GoodsCode = item.GoodsCode;
                            _detail.GoodsID = item.GoodsID;
                            _detail.GoodsName = item.GoodsName;
                            _detail.Num = item.Num;
                            _detail.OrderCode = model.BillCode;
                            _detail.OrderID = model.Id;
                            _detail.Price = item.Price;
                            _detail.SpecsId = item.SpecsId;
                            _detail.SumAmount = decimal.Round(item.Num * item.Price, 2);
                            connection.Execute(_detail.GetInsertSql("tbl_cargolist_detail", "Id=" + _detail.Id.ToString(), true), null, iTransaction);
                            model.GoodsCount += item.Num;
                            model.GoodsAmount += _detail.SumAmount;
                        }
                    }
                    // Only these six header columns are written, so other fields set on the loaded
                    // model would not be saved.
                    connection.Execute(model.GetUpdateSql("tbl_cargolist_log", "Id=" + model.Id.ToString(), "InShop,OutShop,VldTime,Remark,GoodsCount,GoodsAmount".Split(',')), null, iTransaction);
                    iTransaction.Commit();
                    return new ToResultJson(1, "000000");
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error(ex.Message, ex);
                    iTransaction.Rollback();
                    return new ToResultJson(0, "009902");
                }
            }
        }

        /// <summary>
        /// Records an approval decision on a bill and applies its side effects in one transaction.
        /// ApplyStatus 2 is treated as rejection, and any other value goes through the approval
        /// branch.
        /// </summary>
        public ToResultJson Apply(ApplyCargo inputDto)
        {
            using (MySqlConnection connection = new MySqlConnection(_WorkContext.ConnectString))
            {
                connection.Open();
                IDbTransaction iTransaction = connection.BeginTransaction();
                try
                {
                    // Locks the bill being decided so that two concurrent decisions on it run one
                    // after the other.
                    string sql = string.Format("SELECT * FROM tbl_cargolist_log WHERE Id='{0}' AND CompID={1} FOR UPDATE;", inputDto.Id, _WorkContext.CompID);
                    var model = connection.Query<CargolistLog>(sql, null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();

                    if (model == null)
                    {
                        iTransaction.Rollback();
                        return new ToResultJson(0, "009903");
                    }
                    // A bill that is already rejected, or a request that repeats the current
                    // ApplyStatus, returns 330001.
                    if (model.ApplyStatus == 2 || model.ApplyStatus == inputDto.ApplyStatus)
                    {
                        iTransaction.Rollback();
                        return new ToResultJson(0, "330001");
                    }
                    // Who decided and when are stored on the model here and saved with the final
                    // header update.
                    model.ApplyStatus = inputDto.ApplyStatus;
                    model.ApplyTime = DateTime.Now.ToLongValue();
                    model.ApplyUid = _WorkContext.UID;
                    if (model.ApplyStatus == 2)
                    {//驳回
                        // A rejected bill gets Status 2, whatever its ListType.
                        model.Status = 2;
                        // Rejecting a ListType 3 bill gives back the stock that Create deducted.
                        // This is refused with 330003 while a non-rejected ListType 4 bill refers
                        // to it.
                        if (model.ListType == 3)
                        {
                            sql = string.Format("SELECT * FROM tbl_cargolist_log WHERE FormOrderID={0} AND CompID={1} AND ListType=4 AND ApplyStatus!=2 FOR UPDATE;", model.Id, _WorkContext.CompID);
                            if (connection.Query<CargolistLog>(sql, null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault() != null)
                            {
                                iTransaction.Rollback();
                                return new ToResultJson(0, "330003");
                            }

                            // The detail lines are read to know how much to give back, keyed by
                            // this bill's Id.
                            sql = $"SELECT * FROM tbl_cargolist_detail WHERE CompID={this._WorkContext.CompID} AND OrderID='{model.Id}'";
                            var details = connection.Query<CargolistDetail>(sql, null).ToList();
                            if (details != null && details.Count > 0)
                            {
                                foreach (var item in details)
                                {
                                    // Matches the same stock row Create deducted from: company,
                                    // goods, OutShop, plus SpecsId when present.
                                    sql = $"SELECT * FROM tbl_goods_stock WHERE CompID={this._WorkContext.CompID} AND GoodsID='{EscapeSql(item.GoodsID)}' AND ShopID='{EscapeSql(model.OutShop)}'";
                                    if (!string.IsNullOrEmpty(item.SpecsId))
                                    {
                                        sql += $" AND SpecsId='{EscapeSql(item.SpecsId)}'";
                                    }
                                    sql += " FOR UPDATE;";
                                    var _goodsstock = connection.Query<GoodsStock>(sql, null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                                    // If the stock row no longer exists, the whole rejection rolls
                                    // back with 300209 and nothing is restored.
                                    if (_goodsstock == null)
                                    {
                                        iTransaction.Rollback();
                                        return new ToResultJson(0, "300209");
                                    }

                                    // Logged as an inbound change. For example, stock 6 and Num 4
                                    // give OldQty 6, ChangeQty 4 and NewQty 10.
                                    GoodsStockChangeLog model1 = new GoodsStockChangeLog
                                    {
                                        ActionType = (int)StockChangeTypeEnum.DeliveryIn,
                                        Id = Core.IdWorker.Current.nextId(),
                                        BatchCode = "",
                                        BillCode = model.BillCode,
                                        OldQty = _goodsstock.StockNum,
                                        ChangeQty = item.Num,
                                        NewQty = _goodsstock.StockNum + item.Num,
                                        ChangeShopID = model.OutShop,
                                        ShopID = model.OutShop,
                                        Remark = "出库单退回库存".T("zh_CN"),
                                        CompID = _WorkContext.CompID,
                                        GoodsID = item.GoodsID,
                                        GoodsName = item.GoodsName,
                                        GoodsCode = item.GoodsCode,
                                        SpecsId = item.SpecsId
                                    };
                                    model1.Create(this._WorkContext.User);
                                    // The quantity is added back in memory, and then only StockNum
                                    // is written back.
                                    _goodsstock.StockNum += item.Num;
                                    connection.Execute(_goodsstock.GetUpdateSql("tbl_goods_stock", "Id='" + _goodsstock.Id + "'", "StockNum"), null, iTransaction);
                                    connection.Execute(model1.GetInsertSql("tbl_goods_stock_change_log", "Id=" + model1.Id, true), null, iTransaction);
                                }
                            }
                        }
                    }
                    else
                    {//同意
                        // Approval side effects on linked bills apply only when this bill has a
                        // positive FormOrderID.
                        if (model.FormOrderID != null && model.FormOrderID > 0)
                        {
                            // Approving a ListType 3 bill sets its source bill's Status to 1. That
                            // removes the source from the open (Status 0) lists that GetModel and
                            // GetFormListByPaged offer as sources.
                            if (model.ListType == 3)
                            {//出库要把入库要同意且确认的状态也修改了
                                var oModel = connection.Query<CargolistLog>($"SELECT * FROM tbl_cargolist_log WHERE Id='{model.FormOrderID}' AND CompID={this._WorkContext.CompID} FOR UPDATE;", null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                                if (oModel != null)
                                {
                                    oModel.Status = 1;
                                    connection.Execute(oModel.GetUpdateSql("tbl_cargolist_log", "Id=" + oModel.Id.ToString(), "Status"), null, iTransaction);
                                }
                            }
                            else if (model.ListType == 4)
                            {//退货确认时取消入库单的退货状态
                                // Status 3 is set on the ListType 4 bill only when it has a
                                // source. A return without FormOrderID keeps its current Status.
                                model.Status = 3;

                                // The source of a return is locked before its Status changes. A
                                // source with Status 2 stops the approval with 330009.
                                var oModel = connection.Query<CargolistLog>($"SELECT * FROM tbl_cargolist_log WHERE Id='{model.FormOrderID}' AND CompID={this._WorkContext.CompID} FOR UPDATE;", null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                                if (oModel != null)
                                {
                                    if (oModel.Status == 2)
                                    {
                                        return new ToResultJson(0, "330009");
                                    }
                                    oModel.Status = 3;
                                    connection.Execute(oModel.GetUpdateSql("tbl_cargolist_log", "Id=" + oModel.Id.ToString(), "Status"), null, iTransaction);
                                    // The chain is followed one more level. The source's own
                                    // FormOrderID bill, for example the request behind a delivery,
                                    // is also locked and given Status 3.
                                    if (oModel.FormOrderID != null && oModel.FormOrderID > 0)
                                    {//退货确认取消单据时要把原有的出库单取消了
                                        var oOModel = connection.Query<CargolistLog>($"SELECT * FROM tbl_cargolist_log WHERE Id='{oModel.FormOrderID}' AND CompID={this._WorkContext.CompID} FOR UPDATE;", null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                                        if (oOModel != null)
                                        {
                                            oOModel.Status = 3;
                                            connection.Execute(oOModel.GetUpdateSql("tbl_cargolist_log", "Id=" + oOModel.Id.ToString(), "Status"), null, iTransaction);
                                        }
                                    }
                                }
                            }
                        }
                        // Stock changes on approval happen only for ListType 4. Approval of
                        // ListType 3 moves no stock because Create already deducted it.
                        if (model.ListType == 4)
                        {//退货确认的时候做库存变动
                            // Returned quantities come from this bill's own detail lines and go
                            // into InShop.
                            sql = $"SELECT * FROM tbl_cargolist_detail WHERE CompID={this._WorkContext.CompID} AND OrderID='{model.Id}'";
                            var details = connection.Query<CargolistDetail>(sql, null).ToList();
                            if (details != null && details.Count > 0)
                            {
                                foreach (var item in details)
                                {
                                    sql = $"SELECT * FROM tbl_goods_stock WHERE CompID={this._WorkContext.CompID} AND GoodsID='{EscapeSql(item.GoodsID)}' AND ShopID='{EscapeSql(model.InShop)}' ";
                                    if (!string.IsNullOrEmpty(item.SpecsId))
                                    {
                                        sql += $" AND SpecsId='{EscapeSql(item.SpecsId)}'";
                                    }
                                    sql += " FOR UPDATE;";
                                    var _goodsstock = connection.Query<GoodsStock>(sql, null, iTransaction, false, SqlDbTool.COMMAND_TIMEOUT).FirstOrDefault();
                                    // When InShop has no stock row for this goods (and spec), a
                                    // new row is inserted. Its quantity is the returned Num and
                                    // its AveragePrice is the line Price.
                                    if (_goodsstock == null)
                                    {
                                        // The new stock row's Id comes from the same IdWorker
                                        // sequence as the other ids.
                                        _goodsstock = new GoodsStock();
                                        _goodsstock.Id = IdWorker.Current.nextId().ToString();
                                        _goodsstock.GoodsCode = item.GoodsCode;
                                        _goodsstock.GoodsID = item.GoodsID;
                                        _goodsstock.GoodsName = item.GoodsName;
                                        _goodsstock.StockNum = item.Num;
                                        _goodsstock.AveragePrice = item.Price;
                                        _goodsstock.Create(this._WorkContext.User);
                                        _goodsstock.ShopID = model.InShop;
                                        _goodsstock.SpecsId = item.SpecsId;
                                        connection.Execute(_goodsstock.GetInsertSql("tbl_goods_stock", "Id='" + _goodsstock.Id + "'", true), null, iTransaction);

                                        // For a newly created row the log records OldQty 0 and
                                        // NewQty equal to the inserted quantity, for example 0 to
                                        // 5 for Num 5.
                                        GoodsStockChangeLog model1 = new GoodsStockChangeLog
                                        {
                                            ActionType = (int)StockChangeTypeEnum.ReturnGoodsInto,
                                            Id = Core.IdWorker.Current.nextId(),
                                            BatchCode = "",
                                            BillCode = model.BillCode,
                                            OldQty = 0,
                                            ChangeQty = item.Num,
                                            NewQty = _goodsstock.StockNum,
                                            ChangeShopID = model.InShop,
                                            ShopID = model.InShop,
                                            Remark = "入库单入库".T("zh_CN"),
                                            CompID = _WorkContext.CompID,
                                            GoodsID = item.GoodsID,
                                            GoodsName = item.GoodsName,
                                            GoodsCode = item.GoodsCode,
                                            SpecsId = item.SpecsId
                                        };
                                        model1.Create(this._WorkContext.User);
                                        connection.Execute(model1.GetInsertSql("tbl_goods_stock_change_log", "Id=" + model1.Id, true), null, iTransaction);
                                    }
                                    else
                                    {
                                        // For an existing row the log holds the before and after
                                        // values, for example OldQty 7 and ChangeQty 3 give NewQty
                                        // 10, and only StockNum is then updated.
                                        GoodsStockChangeLog model1 = new GoodsStockChangeLog
                                        {
                                            ActionType = (int)StockChangeTypeEnum.DeliveryIn,
                                            Id = Core.IdWorker.Current.nextId(),
                                            BatchCode = "",
                                            BillCode = model.BillCode,
                                            OldQty = _goodsstock.StockNum,
                                            ChangeQty = item.Num,
                                            NewQty = _goodsstock.StockNum + item.Num,
                                            ChangeShopID = model.InShop,
                                            ShopID = model.InShop,
                                            Remark = "入库单入库".T("zh_CN"),
                                            CompID = _WorkContext.CompID,
                                            GoodsID = item.GoodsID,
                                            GoodsName = item.GoodsName,
                                            GoodsCode = item.GoodsCode,
                                            SpecsId = item.SpecsId
                                        };
                                        model1.Create(this._WorkContext.User);
                                        _goodsstock.StockNum += item.Num;
                                        connection.Execute(_goodsstock.GetUpdateSql("tbl_goods_stock", "Id='" + _goodsstock.Id + "'", "StockNum"), null, iTransaction);
                                        connection.Execute(model1.GetInsertSql("tbl_goods_stock_change_log", "Id=" + model1.Id, true), null, iTransaction);
                                    }
                                }
                            }
                            else
                            {
                                // Approving a return that has no detail lines rolls back with
                                // 330007, so every linked status change above is undone too.
                                iTransaction.Rollback();
                                return new ToResultJson(0, "330007");
                            }
                        }
                    }
                    // The header's Status, approver, decision time and ApplyStatus are written
                    // once at the end, after all linked bills and stock rows have been changed in
                    // the same transaction.
                    connection.Execute(model.GetUpdateSql("tbl_cargolist_log", "Id=" + model.Id.ToString(), "Status,ApplyUid,ApplyTime,ApplyStatus".Split(',')), null, iTransaction);
                    iTransaction.Commit();
                    return new ToResultJson(1, "000000");
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error(ex.Message, ex);
                    iTransaction.Rollback();
                    return new ToResultJson(0, "009902");
                }
            }
        }

        /// <summary>
        /// Queues an export instead of running it. The filter is built the same way as in
        /// GetListByPaged, without paging, and the finished SQL text is stored on a pending
        /// DoTaskLog for later processing. Returns whatever DoTaskLogService.Add returns.
        /// </summary>
        public ToResultJson Export(CargoFlowSearchDto inputDto)
        {
            // This filter block must match GetListByPaged, so that an export covers the same rows
            // the list shows, only without LIMIT.
            StringBuilder _builder = new StringBuilder();
            if (inputDto.STime > 0 && inputDto.STime > 0)
            {
                _builder.AppendFormat(" AND CreateTime>={0}", inputDto.STime);
            }
            if (inputDto.ETime > 0 && inputDto.ETime > 0)
            {
                _builder.AppendFormat(" AND CreateTime<={0}", inputDto.ETime);
            }

            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
                _builder.AppendFormat(" AND BillCode='{0}'", EscapeSql(inputDto.BillCode));
            }

            // Shop scoping mirrors the list: a user whose ShopID differs from MShopID is
            // restricted to their own or approved related bills, and the InShop and OutShop
            // filters are ignored.
            if (_WorkContext.MShopID != _WorkContext.ShopID)
            {
                _builder.AppendFormat(" AND (ShopID='{0}' OR (InShop='{0}' AND `ApplyStatus`=1) OR (OutShop='{0}' AND `ApplyStatus`=1)) ", _WorkContext.ShopID);
            }
            else
            {
                if (!string.IsNullOrEmpty(inputDto.InShop))
                {
                    _builder.AppendFormat(" AND InShop='{0}'", EscapeSql(inputDto.InShop));
                }
                if (!string.IsNullOrEmpty(inputDto.OutShop))
                {
                    _builder.AppendFormat(" AND OutShop='{0}'", EscapeSql(inputDto.OutShop));
                }
            }
            if (!string.IsNullOrEmpty(inputDto.ApplyStatus))
            {
                _builder.AppendFormat(" AND ApplyStatus='{0}'", EscapeSql(inputDto.ApplyStatus));
            }
            if (!string.IsNullOrEmpty(inputDto.Status))
            {
                _builder.AppendFormat(" AND Status='{0}'", EscapeSql(inputDto.Status));
            }
            _builder.AppendFormat(" AND CompID={0} AND ListType={1}", this._WorkContext.CompID, inputDto.ListType);

            // The SQL is stored as text, so it is frozen with the filters and the company in force
            // at request time.
            string sql = string.Format(@"SELECT *
FROM tbl_cargolist_log WHERE 1=1 {0}  ORDER BY CreateTime DESC ;", _builder.ToString());
            // Task name and report type depend on ListType. Any other ListType leaves an empty
            // name and report type 0.
            string taskname = "";
            int rep = 0;
            if (inputDto.ListType == 1)
            {
                taskname = TaskReportTypeEnum.Type33.ConvertToDesc() + "导出";
                rep = (int)TaskReportTypeEnum.Type33;
            }
            else if (inputDto.ListType == 2)
            {
                taskname = TaskReportTypeEnum.Type34.ConvertToDesc() + "导出";
                rep = (int)TaskReportTypeEnum.Type34;
            }
            else if (inputDto.ListType == 3)
            {
                taskname = TaskReportTypeEnum.Type35.ConvertToDesc() + "导出";
                rep = (int)TaskReportTypeEnum.Type35;
            }
            else if (inputDto.ListType == 4)
            {
                taskname = TaskReportTypeEnum.Type36.ConvertToDesc() + "导出";
                rep = (int)TaskReportTypeEnum.Type36;
            }
            // The export date is written into ChildCloumns using a Chinese year-month-day pattern.
            string childCloumns = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

            var _DoTaskLogService = new DoTaskLogService(_WorkContext);
            // STime and ETime are kept as strings alongside the SQL. TaskState starts as Pending.
            var rs = _DoTaskLogService.Add(new DoTaskLog
            {
                MainCloumns = sql,
                ChildCloumns = childCloumns,
                OperationScript = inputDto.STime.ToString(),
                OperationScriptSub = inputDto.ETime.ToString(),
                TaskType = (int)DoTaskType.Export,
                TaskName = taskname,
                ReportType = rep,
                TaskState = (int)DoTaskLogState.Pending
            });
            return rs;

        }

        #region 手持专用
        /// <summary>
        /// Lists the bills that can be used as the source when a new ListType 3 or 4 bill is made.
        /// inputDto.ListType is the type being created, not the type of the bills returned.
        /// </summary>
        public List<CargoFlowOutputDto> GetFormListByPaged(int page, int rows, CargoSearchForm inputDto, out int total)
        {
            StringBuilder _builder = new StringBuilder();
           
            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
                _builder.AppendFormat(" AND BillCode='{0}'", EscapeSql(inputDto.BillCode));
            }
            // Making a ListType 3 bill offers approved, open, unexpired ListType 1 or 2 bills.
            // Outside the main shop, only those the user's shop must ship (OutShop) are listed.
            if(inputDto.ListType==3)
            {
                // The main shop (ShopID equal to MShopID) sees every qualifying bill of the
                // company.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    _builder.AppendFormat(" AND CompID={0} AND ListType IN(1,2) AND `ApplyStatus`=1 AND `Status`=0 AND VldTime>{1}", _WorkContext.CompID, DateTime.Now.ToLongValue());
                }
                else
                {
                    _builder.AppendFormat(" AND CompID={0} AND ListType IN(1,2) AND `ApplyStatus`=1 AND `Status`=0 AND OutShop='{1}' AND VldTime>{2}", _WorkContext.CompID, _WorkContext.ShopID, DateTime.Now.ToLongValue());
                }
            }
            else if (inputDto.ListType == 4)
            {
                // Making a ListType 4 bill offers approved, open ListType 3 bills. Unlike GetModel
                // with type "2", no VldTime bound is applied here.
                if (_WorkContext.ShopID == _WorkContext.MShopID)
                {
                    _builder.AppendFormat(" AND CompID={0} AND ListType=3 AND `ApplyStatus`=1 AND `Status`=0", _WorkContext.CompID);
                }
                else
                {
                    // Outside the main shop, only deliveries addressed to the user's shop (InShop)
                    // are listed.
                    _builder.AppendFormat(" AND CompID={0} AND ListType=3 AND `ApplyStatus`=1 AND `Status`=0 AND InShop='{1}'", _WorkContext.CompID, _WorkContext.ShopID);
                }
            }
            else
            {
                // Any other ListType returns an empty list with total 0 and runs no query.
                total = 0;
                return new List<CargoFlowOutputDto>();
            }
            // Paging works as in GetListByPaged: page 0 or 1 start at offset 0, and total counts
            // rows before LIMIT through FOUND_ROWS.
            string pagestr = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS *
FROM tbl_cargolist_log WHERE 1=1 {0}  ORDER BY CreateTime DESC {1};  SELECT FOUND_ROWS() as total;", _builder.ToString(), pagestr);
            var outputDto = this._GarvetraDapperHelper.Instance.GetPaged<CargoFlowOutputDto>(sql, out total);
            // Rows get the same shop and master name enrichment as the main list.
            if (outputDto != null && outputDto.Count > 0)
            {
                ShopInfoService _ShopInfoService = new ShopInfoService(this._WorkContext);
                MasterService _MasterService = new MasterService(this._WorkContext);
                List<ShopInfo> shopInfos = _ShopInfoService.GetAll(false);
                List<Master> masters = _MasterService.GetAll(false);
                foreach (var item in outputDto)
                {
                    var sb = shopInfos.Find(x => x.Id == item.InShop);
                    if (sb != null) { item.InShopName = sb.ShopName; }
                    var so = shopInfos.Find(x => x.Id == item.OutShop);
                    if (so != null) { item.OutShopName = so.ShopName; }
                    var app = masters.Find(x => x.Id == item.ApplyUid);
                    if (app != null) { item.ApplyUName = app.UserName; }
                    var crt = masters.Find(x => x.Id == item.CreateUid);
                    if (crt != null) { item.CreateName = crt.UserName; }
                }
            }
            return outputDto;
        }
        #endregion
    }
}
