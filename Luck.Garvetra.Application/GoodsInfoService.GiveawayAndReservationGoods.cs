/*
 * Creates, edits, shelves, deletes and exports giveaway goods, which are goods rows with IsGift
 * set to 2, and serves two paged goods lists for reservations and company listings. Create first
 * checks that the requested code is not already used by goods, combos, spec numbers or secondary
 * codes in the current company. Create and update both replace the item's shelf-image record from
 * a comma-separated image list. Each write stages changes in repositories, commits the unit of
 * work once, then calls CreateLog with the before and after states and the commit result before
 * returning status 1 or 0. Export does not run its query: it builds the SQL and queues it as a
 * pending task.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// The checks run in a fixed order: goods of any IsGift value, undeleted combos, spec
        /// numbers, then secondary codes. The first match returns status 0 with code 220204 and a
        /// message, and nothing is written.
        /// </summary>
        public ToResultJson CreateGiveawayInfo(GoodsGiveawayInfoDto inputDto)
        {
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsCode == inputDto.GoodsCode && p.IsDelete == 0);
            if (goodsInfo != null)
            {
                string lxstr = "";
                // The label names the kind of item holding the code: IsGift 1 gives 礼品, 2 gives
                // 赠品, and any other value gives 商品. For example, an existing giveaway named X
                // produces the message with 【赠品】【X】.
                switch (goodsInfo.IsGift)
                {
                    case 1:
                        lxstr = "礼品";
                        break;
                    case 2:
                        lxstr = "赠品";
                        break;
                    default:
                        lxstr = "商品";
                        break;
                }
                return new ToResultJson(0, "220204", String.Format("该编号已经被【{0}】【{1}】的编号占用", lxstr, goodsInfo.GoodsName));
            }
            // Combo codes share the same namespace as goods codes, so a giveaway cannot take an
            // undeleted combo's code.
            var combo = _ComboGoodsRepository.GetAll().FirstOrDefault(x => x.ComboCode == inputDto.GoodsCode && x.CompID == _WorkContext.CompID && x.IsDelete == 0);
            if (combo != null)
            {
                return new ToResultJson(0, "220204", String.Format("该编号已经被【套餐】【{0}】的编号占用", combo.ComboName));
            }
            // Unlike the two lookups above, this check and the next match on CompID and the code
            // only, with no IsDelete condition.
            if (_GoodsSpecsRepository.GetAll().Any(x => x.CompID == _WorkContext.CompID && x.SpecsNo == inputDto.GoodsCode))
            {
                return new ToResultJson(0, "220204", "赠品编号和商品货号重复");
            }
            if (_GoodsSecondaryCodeRepository.GetAll().Any(x => x.CompID == _WorkContext.CompID && x.SecondaryCode == inputDto.GoodsCode))
            {
                return new ToResultJson(0, "220204", "赠品编号和商品副码重复");
            }

            GoodsInfo model = new GoodsInfo();
            // The Id is generated here, before the insert, so the image record below can point at
            // it through GoodsID and both rows can go out in the same commit.
            model.Id = IdWorker.Current.nextId();
            model.GoodsCode = inputDto.GoodsCode;
            model.GoodsName = inputDto.GoodsName;
            model.NameCode = inputDto.NameCode;
            model.GoodsClass = inputDto.GoodsClass;
            model.GoodsType = inputDto.GoodsType;
            model.XPrice = inputDto.XPrice;
            model.MeasureUnit = inputDto.MeasureUnit;
            model.Sort = inputDto.Sort;
            // IsGift 2 is what the export query filters on. Both list queries require IsGift=0, so
            // giveaways never appear in them. A new giveaway starts on the shelf (IsShelf 1).
            model.IsGift = 2;
            model.IsShelf = 1;
            model.ShopID = _WorkContext.ShopID;
            model.Images = "";
            //版本迭代，商品图片和详情合并
            _MPMallShelvesGoodsInfoRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id);
            // The list is split on commas. The first entry becomes the main Images value, and the
            // first five entries go into GoodImage1 to GoodImage5; any beyond five are dropped.
            // For example, "a.jpg,b.jpg" gives Images "a.jpg", GoodImage1 "a.jpg" and GoodImage2
            // "b.jpg". Split returns at least one element, so the length check always passes here.
            if (!string.IsNullOrWhiteSpace(inputDto.Images))
            {
                var imageArr = inputDto.Images.Split(',');
                if (imageArr.Length > 0)
                {
                    model.Images = imageArr[0];
                    MPMallShelvesGoodsInfo mole = new MPMallShelvesGoodsInfo();
                    mole.Id = IdWorker.Current.nextId();
                    mole.GoodsID = model.Id;
                    if (imageArr.Length > 0) { mole.GoodImage1 = imageArr[0]; }
                    if (imageArr.Length > 1) { mole.GoodImage2 = imageArr[1]; }
                    if (imageArr.Length > 2) { mole.GoodImage3 = imageArr[2]; }
                    if (imageArr.Length > 3) { mole.GoodImage4 = imageArr[3]; }
                    if (imageArr.Length > 4) { mole.GoodImage5 = imageArr[4]; }
                    mole.CreateTime = DateTime.Now.ToLongValue();
                    mole.CreateUid = _WorkContext.UID;
                    mole.CompID = _WorkContext.CompID;
                    // This only stages the row; it is written by the same Commit call as the goods
                    // row below.
                    _MPMallShelvesGoodsInfoRepository.Create(mole);
                }
            }

            // Audit and tenant fields are filled from the current user before the row is staged,
            // so they are in place when Commit runs.
            model.Create(_WorkContext.User);
            model.SetTenantId(_WorkContext.User);
            this._GoodsInfoRepository.Create(model);
            // The Boolean commit result becomes 1 or 0. That value serves both as the log's result
            // byte and to choose the response, so a failed commit is still logged before 009902 is
            // returned.
            int changedRows = this._UnitOfWork.Commit() == true ? 1 : 0;
            string logD = "添加赠品成功";
            if (changedRows <= 0)
            {
                logD = "添加赠品失败";
            }
            // There is no previous state for a new record, so null is passed as the old value.
            CreateLog(null, model, ActionsType.Add, I18n.T("赠品管理"), logD, (byte)changedRows);
            if (changedRows <= 0)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// Only name, name code, class, price, sort, unit and images are overwritten. GoodsCode,
        /// GoodsType, IsGift, IsShelf and ShopID keep their stored values, so the code-uniqueness
        /// checks used by create are not repeated.
        /// </summary>
        public ToResultJson UpdateGiveawayInfo(GoodsGiveawayInfoDto inputDto)
        {
            var model = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id && p.IsDelete == 0);

            if (model == null)
            {
                return new ToResultJson(0, "220205", "赠品信息不存在");
            }

            // The copy is taken before any field is changed so CreateLog receives the state as it
            // was before the edit alongside the edited model.
            GoodsInfo oldGoodsInfo = model.DeepCopyByReflect();

            model.GoodsName = inputDto.GoodsName;
            model.NameCode = inputDto.NameCode;
            model.GoodsClass = inputDto.GoodsClass;
            model.XPrice = inputDto.XPrice;
            model.Sort = inputDto.Sort;
            model.MeasureUnit = inputDto.MeasureUnit;
            model.Images = "";
            //版本迭代，商品图片和详情合并
            _MPMallShelvesGoodsInfoRepository.Delete(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id);
            // The delete above always runs, so a blank Images input leaves the item with no image
            // record and an empty Images field. Otherwise a fresh record with a new Id replaces
            // the old one.
            if (!string.IsNullOrWhiteSpace(inputDto.Images))
            {
                var imageArr = inputDto.Images.Split(',');
                if (imageArr.Length > 0)
                {
                    model.Images = imageArr[0];
                    MPMallShelvesGoodsInfo mole = new MPMallShelvesGoodsInfo();
                    mole.Id = IdWorker.Current.nextId();
                    mole.GoodsID = model.Id;
                    if (imageArr.Length > 0) { mole.GoodImage1 = imageArr[0]; }
                    if (imageArr.Length > 1) { mole.GoodImage2 = imageArr[1]; }
                    if (imageArr.Length > 2) { mole.GoodImage3 = imageArr[2]; }
                    if (imageArr.Length > 3) { mole.GoodImage4 = imageArr[3]; }
                    if (imageArr.Length > 4) { mole.GoodImage5 = imageArr[4]; }
                    mole.CreateTime = DateTime.Now.ToLongValue();
                    mole.CreateUid = _WorkContext.UID;
                    mole.CompID = _WorkContext.CompID;
                    _MPMallShelvesGoodsInfoRepository.Create(mole);
                }
            }

            model.Modify(_WorkContext.User);
            _GoodsInfoRepository.Update(model);
            int changedRows = _UnitOfWork.Commit() == true ? 1 : 0;
            // The log text records the outcome together with the item's name and code.
            var gd = $"赠品修改{(changedRows > 0 ? "成功" : "失败")}:{model.GoodsName} : (编码) {model.GoodsCode}";
            CreateLog(oldGoodsInfo, model, ActionsType.Edit, I18n.T("赠品管理"), gd, (byte)changedRows);

            if (changedRows <= 0)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// The shelf value is stored exactly as passed, without a range check. The log text says 下架
        /// only when it is 0 and 上架 for any other value.
        /// </summary>
        public ToResultJson ShelfGiveawayInfo(string goodsId, int shelf)
        {
            var model = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId && p.IsDelete == 0);

            if (model == null)
            {
                return new ToResultJson(0, "220205");
            }
            // This initial value is replaced in both branches below, and its status is then reused
            // as the log's result byte.
            ToResultJson toResultJson = new ToResultJson();

            GoodsInfo oldGoodsInfo = model.DeepCopyByReflect();

            model.IsShelf = shelf ;
            model.Modify(_WorkContext.User);
            _GoodsInfoRepository.Update(model);
            if (_UnitOfWork.Commit())
            {
                toResultJson = new ToResultJson(1, "000000");
            }
            else
            {
                toResultJson = new ToResultJson(0, "009902");
            }

            var gd = $"赠品{(model.IsShelf == 0 ? "下架" : "上架")}{(toResultJson.status == 1 ? "成功" : "失败")}";
            CreateLog(oldGoodsInfo, model, ActionsType.Edit, I18n.T("赠品管理"), gd, (byte)toResultJson.status);
            return toResultJson;
        }

        /// <summary>
        /// The record is passed to model.Remove and persisted with Update rather than removed with
        /// a repository Delete. The lookup filters on IsDelete == 0, so an item already marked
        /// deleted returns 220205.
        /// </summary>
        public ToResultJson DeleteGiveawayInfo(string goodsId)
        {
            var model = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId && p.IsDelete == 0);

            if (model == null)
            {
                return new ToResultJson(0, "220205");
            }

            // Deletion is allowed only when the current shop owns the item or is the MShopID shop.
            // Otherwise 220201 is returned and nothing is changed or logged.
            if( _WorkContext.ShopID != model.ShopID && _WorkContext.ShopID != _WorkContext.MShopID )
            {
                return new ToResultJson(0, "220201");
            }

            ToResultJson toResultJson = new ToResultJson();

            GoodsInfo oldGoodsInfo = model.DeepCopyByReflect();

            model.Remove(_WorkContext.User);
            _GoodsInfoRepository.Update(model);
            if (_UnitOfWork.Commit())
            {
                toResultJson = new ToResultJson(1, "000000");
            }
            else
            {
                toResultJson = new ToResultJson(0, "009902");
            }

            var gd = $"赠品删除{(toResultJson.status == 1 ? "成功" : "失败")}";
            CreateLog(oldGoodsInfo, model, ActionsType.Delete, I18n.T("赠品管理"), gd, (byte)toResultJson.status);
            return toResultJson;
        }

        /// <summary>
        /// The filtered SQL text and the date argument are stored in a DoTaskLog of export type in
        /// Pending state. The method returns whatever DoTaskLogService.Add returns; the query
        /// itself runs wherever that task is processed.
        /// </summary>
        public ToResultJson ExportGiveawayInfoReport_Plan(GoodsGiveawaySearchDto inputDto, string date)
        {
            var systemArgument = new SysArgumentService(_WorkContext).GetCacheByCompID();

            StringBuilder mainCloumns = new StringBuilder();
            mainCloumns.Append(@" select g.Id,g.GoodsCode,g.GoodsName,g.NameCode,g.GoodsClass,c.ClassName,g.GoodsType,g.XPrice,g.Images, ");
            mainCloumns.Append(@" g.MeasureUnit,g.IsShelf,g.Sort,g.ShopID,s.ShopName,g.CreateTime ");
            mainCloumns.Append(@" from tbl_goods g LEFT JOIN tbl_goods_class c on g.CompID=c.CompID and g.GoodsClass = c.Id ");
            mainCloumns.AppendFormat(@" LEFT JOIN tbl_shop s on g.CompID=s.CompID and g.ShopID=s.Id where g.CompID={0} and g.IsDelete=0 and g.IsGift=2 ", _WorkContext.CompID);
            // With no ShopID given, results are limited to the current shop and MShopID only when
            // settings exist, sharing is off (GoodsIsSharedBetweenShop 0) and the current shop is
            // not MShopID. Otherwise all shops in the company are included. An explicit ShopID
            // restricts the export to exactly that shop.
            if (string.IsNullOrWhiteSpace(inputDto.ShopID))
            {
                if(systemArgument != null && systemArgument.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {
                    mainCloumns.AppendFormat(" and (g.ShopID='{0}' or g.ShopID='{1}')", _WorkContext.ShopID, _WorkContext.MShopID);
                }
            }
            else
            {
                // Values typed by the user pass through EscapeSqlLiteral because they are spliced
                // into the SQL text inside quotes rather than sent as parameters.
                mainCloumns.AppendFormat(" and g.ShopID='{0}' ", EscapeSqlLiteral(inputDto.ShopID));
            }
            if (!string.IsNullOrEmpty(inputDto.GoodsCode))
            {
                // One search box matches three ways: a substring of the name, or an exact goods
                // code, or an exact name code.
                mainCloumns.AppendFormat(" AND (g.GoodsName like '%{0}%'  OR g.GoodsCode='{0}' OR g.NameCode='{0}')", EscapeSqlLiteral(inputDto.GoodsCode));// 商品名称、商品编码、助记码查询
            }
            // A class of "0" is treated the same as no class filter.
            if (!string.IsNullOrEmpty(inputDto.GoodsClass) && inputDto.GoodsClass != "0")
            {
                mainCloumns.AppendFormat(" AND g.GoodsClass = '{0}' ", EscapeSqlLiteral(inputDto.GoodsClass));//分类
            }
            if (inputDto.GoodsType > 0)
            {
                mainCloumns.AppendFormat(" AND g.GoodsType = {0} ", inputDto.GoodsType);//商品类型
            }
            if (!string.IsNullOrEmpty(inputDto.MasterID))
            {
                mainCloumns.AppendFormat(" AND g.CreateUid = '{0}' ", EscapeSqlLiteral(inputDto.MasterID));//品牌商
            }
            //开始时间
            if (!string.IsNullOrWhiteSpace(inputDto.StartTime))
            {
                // The start date is widened to 00:00:00 and the end date to 23:59:59, so both days
                // are included in full. Both are converted with ToLongValue to compare against the
                // stored CreateTime. Convert.ToDateTime throws a FormatException on text it cannot
                // parse.
                mainCloumns.AppendFormat(" AND g.CreateTime >= {0}", Convert.ToDateTime(inputDto.StartTime + " 00:00:00").ToLongValue());
            }
            //结束时间
            if (!string.IsNullOrWhiteSpace(inputDto.EndTime))
            {
                mainCloumns.AppendFormat(" AND g.CreateTime <= {0}", Convert.ToDateTime(inputDto.EndTime + " 23:59:59").ToLongValue());
            }
            mainCloumns.Append(" ORDER BY g.CreateTime desc ");

            var dotask = new Garvetra.Domain.Entities.DoTaskLog
            {
                MainCloumns = mainCloumns.ToString(),
                ChildCloumns = date,
                TaskType = (int)DoTaskType.Export,
                TaskState = (int)DoTaskLogState.Pending,
                IsExportDetail = 0,
                TaskName = Garvetra.Core.LuckEnumUtil.ConvertToDesc(TaskReportTypeEnum.Type38) + "导出",
                ReportType = (int)TaskReportTypeEnum.Type38
            };

            return new DoTaskLogService(_WorkContext).Add(dotask);
        }

        /// <summary>
        /// Backslashes are doubled and single quotes are doubled, so O'B\ becomes O''B\\. A null
        /// input is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns a page of non-gift, undeleted goods of the requested GoodsType. Key and ClassId
        /// go to Dapper as parameters, and the page is cut with LIMIT.
        /// </summary>
        public List<GetReservationItemGoodsOutPutDto> GetReservationItemGoodsPage(GetReservationItemGoodsInPutDto InPutDto, out int total)
        {
            var systemArgument = new SysArgumentService(_WorkContext).GetCacheByCompID();

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(" select gs.Id as GoodId,gs.GoodsCode,gs.GoodsName,gs.GoodsClass,gs.Price,gs.SellingPriceType,gs.GoodsType ");
            stringBuilder.Append(" from tbl_goods gs left join tbl_goods_class gc on gs.GoodsClass=gc.Id and gs.CompID=gc.CompID ");
            stringBuilder.AppendFormat(" where gs.IsDelete=0 and gs.IsGift=0 and gs.CompID={0} and gs.GoodsType={1} ", _WorkContext.CompID, InPutDto.GoodsType);
            // This is the same shop restriction the export applies when no shop is chosen.
            if (systemArgument != null && systemArgument.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                stringBuilder.AppendFormat(" and (gs.ShopID='{0}' or gs.ShopID='{1}')", _WorkContext.ShopID, _WorkContext.MShopID);
            }
            if (!string.IsNullOrWhiteSpace(InPutDto.Key))
            {
                // The key matches the code or name as a substring, or matches exactly a secondary
                // code, whose goods Id is found through the subquery.
                stringBuilder.Append(" and (gs.GoodsCode like @LikeKey or gs.GoodsName like @LikeKey ");
                stringBuilder.AppendFormat(" OR gs.Id=(select GoodsID from tbl_goods_secondarycode where SecondaryCode=@Key and CompID={0}))", _WorkContext.CompID);
            }
            if (!string.IsNullOrWhiteSpace(InPutDto.ClassId))
            {
                // The class filter covers the chosen class and its direct children through
                // ParentID, one level deep.
                stringBuilder.Append(" and (gc.Id=@ClassId or gc.ParentID=@ClassId)");
            }

            // Pages 0 and 1 both start at offset 0. For example, page 3 with 20 rows gives LIMIT
            // 40, 20.
            string linksql = string.Format(" ORDER BY GoodId desc " + " {0} ",
                   $" LIMIT {(InPutDto.Page == 0 ? 0 : (InPutDto.Page - 1) * InPutDto.Rows)}, {InPutDto.Rows}  ");

            // SQL_CALC_FOUND_ROWS and FOUND_ROWS in the same batch give the row count without the
            // LIMIT, which GetPaged returns through total.
            string sqlCount = $@" SELECT SQL_CALC_FOUND_ROWS * FROM  ({stringBuilder.ToString()}) tbl {linksql}; SELECT FOUND_ROWS() as total; ";

            // LikeKey wraps the key in % for a contains match, while Key stays exact for the
            // secondary-code comparison.
            var sqlParams = new
            {
                Key = InPutDto.Key,
                LikeKey = "%" + InPutDto.Key + "%",
                ClassId = InPutDto.ClassId
            };

            IDapperRepository reservationGoodsRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);

            var goodsOutput = reservationGoodsRepository.GetPaged<GetReservationItemGoodsOutPutDto>(sqlCount, out total, sqlParams); ;

            if (goodsOutput == null || !goodsOutput.Any() == true)
            {
                return new List<GetReservationItemGoodsOutPutDto>();
            }
            List<GoodsShopSetting> goodsShopSettings = null;
            // Shop-level prices are looked up only when the goodsshopsetting module is enabled.
            // The lookup covers only this page's goods priced per product (SetForProduct) and only
            // the current shop.
            if (_WorkContext.SoftModuleJson.Contains("goods.manager.goodsshopsetting"))
            {
                var goodsId = goodsOutput.Where(p => p.SellingPriceType == (int)EnumGoodsSellingPriceType.SetForProduct).Select(p => p.GoodId).ToList();
                if (goodsId != null && goodsId.Any() == true)
                {
                    goodsShopSettings = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID &&
                                                              goodsId.Contains(p.GoodsID)
                                                              && p.ShopID == _WorkContext.ShopID);
                }
            }

            foreach (var item in goodsOutput)
            {
                // Only Ordinary, Service and Timing get a name; any other type leaves
                // GoodsTypeName unset.
                switch (item.GoodsType)
                {
                    case (int)EnumGoodsType.Ordinary:
                        item.GoodsTypeName = "普通";
                        break;
                    case (int)EnumGoodsType.Service:
                        item.GoodsTypeName = "服务";
                        break;
                    case (int)EnumGoodsType.Timing:
                        item.GoodsTypeName = "计时";
                        break;
                }
                //门店商品设置 优先级高于商品统一售价
                if (goodsShopSettings != null && goodsShopSettings.Any() == true && item.SellingPriceType == (int)EnumGoodsSellingPriceType.SetForProduct)
                {
                    // A per-product item takes the price of its first matching shop setting. Items
                    // with no setting for this shop keep the unified Price from the query.
                    if (goodsShopSettings != null && goodsShopSettings.Any(p => p.GoodsID == item.GoodId))
                    {
                        var goodsInfo = goodsShopSettings.FirstOrDefault(p => p.GoodsID == item.GoodId);
                        item.Price = goodsInfo.Price;
                    };
                }
            }
            return goodsOutput;
        }

        /// <summary>
        /// The company comes from the CompID argument, sent as a parameter, and not from the work
        /// context. Non-gift, undeleted goods are listed newest first, with the same offset rule as
        /// the reservation list.
        /// </summary>
        public List<CompGoodsInfoDto> GetComGoodsListPage(int page, int rows, string CompID, out int total)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" select s.ID,s.GoodsName,s.GoodsType,s.SpecsType,s.IsWeighable,c.ClassName");
            sb.Append(" from tbl_goods s left join tbl_goods_class c on c.Id=s.GoodsClass where s.IsDelete=0 and s.IsGift=0 and s.CompID=@CompID ");
            sb.Append(" order by s.CreateTime desc ");
            string links = string.Format(" LIMIT {0},{1}  ",
                                      page == 0 ? 0 : (page - 1) * rows, rows
                                      );

            string sqlCount = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " + links + " ; SELECT FOUND_ROWS() as total;";
            // The out parameter is set here so it has a value before GetPaged overwrites it with
            // the found-rows count.
            total = 0;
            var GoodsListOutput = _GarvetraDapperHelper.Instance.GetPaged<CompGoodsInfoDto>(sqlCount, out total, new { CompID = CompID });
            if (GoodsListOutput == null || !GoodsListOutput.Any() == true)
            {
                return new List<CompGoodsInfoDto>();
            }

            // The type name is chosen by precedence: types 5, 4, 3 and 2 win first, then
            // multi-spec, then weighable, and everything else is 普通. For example, a weighable
            // service item (type 2) is labelled 服务, and a multi-spec weighable item is labelled
            // 多规格.
            foreach (var item in GoodsListOutput)
            {
                if (item.GoodsType == 5)
                {
                    item.GoodsTypeName = "套餐";
                }
                else if (item.GoodsType == 4)
                {
                    item.GoodsTypeName = "计次";
                }
                else if (item.GoodsType == 3)
                {
                    item.GoodsTypeName = "计时";
                }
                else if (item.GoodsType == 2)
                {
                    item.GoodsTypeName = "服务";
                }
                else if (item.SpecsType == 1)
                {
                    item.GoodsTypeName = "多规格";
                }
                else if (item.IsWeighable == 1)
                {
                    item.GoodsTypeName = "称重";
                }
                else {
                    item.GoodsTypeName = "普通";
                }
            }
            return GoodsListOutput;
        }

    }
}
