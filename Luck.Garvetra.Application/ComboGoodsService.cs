/*
 * Manages combo (bundle) goods for the current company and shop: creating, editing, soft-deleting,
 * paging and looking up combos, and queuing a background task that pushes combos to branch shops.
 * Reads mostly go through a per-company cache that is filled from the combo repository on a miss.
 * Create, Update and Delete evict that cache after a successful commit, so the next read reloads
 * it. Writes stage a combo header plus one detail row per item of the request's ComboDetail JSON
 * in the shared unit of work, and they persist only when _UnitOfWork.Commit runs at the end.
 * Validation failures return a ToResultJson with status 0 and an error code, skipping that commit.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using Newtonsoft.Json;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Uses the inherited _UnitOfWork, _WorkContext and CreateLog. Every write method relies on a
    /// single Commit to persist all staged repository changes together.
    /// </summary>
    public class ComboGoodsService : ServiceBase
    {
        private readonly IComboInfoRepository _ComboGoodsRepository;
        private readonly IComboDetailRepository _ComboDetailRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IOrderLogRepository _OrderLogRepository;
        private readonly IOrderDetailRepository _OrderDetailRepository;
        private readonly IGoodsSecondaryCodeRepository _GoodsSecondaryCodeRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IDoTaskLogRepository _DoTaskLogRepository;
        private readonly GarvetraDapperHelper _GarvetraDapperHelper;

        public ComboGoodsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Each repository is built on the same write and read contexts of the unit of work, so
            // creates, updates and deletes made through any of them are committed together.
            this._ComboGoodsRepository = new ComboInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ComboDetailRepository = new ComboDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSecondaryCodeRepository = new GoodsSecondaryCodeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._DoTaskLogRepository = new DoTaskLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // A raw MySQL helper on the log-read connection string, used only by Delete to check
            // whether orders reference a combo.
            this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadLogConnectString);
        }

        // 查询所有套餐记录（分店下发商品时使用）
        public List<BaseComboGoodsInfoDto> GetBaseComboGoods()
        {
            // Returns the company's non-deleted cached combos from every shop, reduced to id,
            // code, name and shop. BatchSyncGoodsCombo narrows this to the current shop.
            return GetAll().Select(x => new BaseComboGoodsInfoDto()
            {
                Id = x.Id,
                ComboCode = x.ComboCode,
                ComboName = x.ComboName,
                ShopId = x.ShopID
            }).ToList();
        }

        // 获取套餐商品列表
        public List<ComboGoodsInfoDto> PageList(int pageIndex, int pageSize, out int records, string key = "")
        {
            // All filtering runs in memory on the cached list: type 1 combos only, then an
            // optional key match, then the current shop.
            var data = GetAll().AsEnumerable();
            data = data.Where(x => x.ComboType == 1);
            if (!string.IsNullOrEmpty(key))
            {
                // The key matches a substring of the name or the exact code. For example, key "A1"
                // finds the name "A1 set" and the code "A1", but not the code "A10".
                data = data.Where(p => p.ComboName.Contains(key) || p.ComboCode == key);
            }
            data = data.Where(x => x.ShopID == _WorkContext.ShopID);
            // The total is counted before paging, so the caller gets the full number of matches
            // for the pager.
            records = data.Count();
            // pageIndex is 1-based. Page 3 with size 20 skips 40 rows and returns rows 41 to 60.
            // Ids are strings, so the order is textual.
            return data.OrderBy(p => p.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize)
                .Select(p => new ComboGoodsInfoDto()
                {
                    Id = p.Id,
                    ComboCode = p.ComboCode,
                    ComboName = p.ComboName,
                    ComboType = p.ComboType,
                    Number = p.Number,
                    Price = p.Price,
                    IsPoint = p.IsPoint,
                    PointType = p.PointType,
                    IsDiscount = p.IsDiscount,
                    MinDiscount = p.MinDiscount,
                    ComboDetail = p.ComboDetail,
                    Remark = p.Remark,
                    ShopID = p.ShopID
                }).ToList();
        }

        /// <summary>
        /// 新增套餐
        /// </summary>
        /// <param name="model"></param>
        public ToResultJson Create(ComboGoodsInfoDto model)
        {
            // 判断同店铺下是否存在套餐名称
            if (GetAll().Any(x => x.ComboName == model.ComboName && x.ShopID == _WorkContext.ShopID))
            {
                // GetAll holds only this company's combos, so this name check is scoped to company
                // plus shop.
                return new ToResultJson(0, "220303"); // 同一分店下与此同名的套餐或商品记录已存在
            }

            // ---------------------------商品编号是否重复----------------------------------------
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsCode == model.ComboCode && p.IsDelete == 0, true);
            // A live goods record of this company already uses the requested code, so the combo
            // cannot take it.
            if (goodsInfo != null)
            {
                var type = "";
                // Labels the conflicting record for the message: IsGift 1 is a gift, 2 is a
                // giveaway, and any other value is a plain goods item.
                switch (goodsInfo.IsGift)
                {
                    case 1:
                        type = "礼品";
                        break;
                    case 2:
                        type = "赠品";
                        break;
                    default:
                        type = "商品";
                        break;
                }
                return new ToResultJson(0, "220107", string.Format("该编号已经被【{0}】【{1}】的编号占用", type, goodsInfo.GoodsName));
            }
            //---------------------------套餐编号重复----------------------------------------
            var comboItem = GetAll().FirstOrDefault(x => x.ComboCode == model.ComboCode
            && x.IsDelete == 0
            && x.CompID == _WorkContext.CompID
            && x.ShopID == _WorkContext.ShopID);
            if (comboItem != null)
            {
                return new ToResultJson(0, "220107", string.Format("该编号已经被【套餐】【{0}】的编号占用", comboItem.ComboName));
            }

            // ---------------------------商品编号副码是否重复----------------------------------------
            var codeItem = _GoodsSecondaryCodeRepository.GetAll(true).Any(x => x.SecondaryCode == model.ComboCode && x.CompID == _WorkContext.CompID);
            if (codeItem)
            {
                return new ToResultJson(0, "220107", "套餐编号和商品副码重复");
            }

            // ---------------------------商品编号货号是否重复----------------------------------------
            var specItem = _GoodsSpecsRepository.GetAll(true).Any(x => x.CompID == _WorkContext.CompID
            && x.SpecsNo == model.ComboCode);
            if (specItem)
            {
                return new ToResultJson(0, "220107", "套餐编号和商品货号重复");
            }

            // The header keeps ComboDetail empty. Its contents are stored as separate
            // ComboGoodsDetail rows, which GetInitList and GetPosInitList later serialise back
            // into this field.
            ComboInfo combo = new ComboInfo();
            combo.Id = Core.IdWorker.Current.nextId().ToString();
            combo.ComboCode = model.ComboCode;
            combo.ComboName = model.ComboName;
            combo.ComboType = model.ComboType;
            combo.Number = model.Number;
            combo.Price = model.Price;
            combo.IsPoint = model.IsPoint;
            combo.PointType = model.PointType;
            combo.IsDiscount = model.IsDiscount;
            combo.MinDiscount = model.MinDiscount;
            combo.ComboDetail = "";
            combo.Remark = model.Remark;
            combo.Images = model.Images;
            combo.CompID = _WorkContext.CompID;
            combo.ShopID = _WorkContext.ShopID;
            combo.CreateUid = _WorkContext.UID;
            combo.Create(_WorkContext.User);
            // The header is staged before its detail rows are validated. Any return below exits
            // before Commit, so this method does not commit the header on those paths.
            _ComboGoodsRepository.Create(combo);

            // -------------------------套餐内容验证--------------------------------
            var comboDetailList = JsonConvert.DeserializeObject<List<GoodsDetailDto>>(model.ComboDetail);
            // A JSON null is rejected with 220104. An empty array passes, and the combo is then
            // committed with no detail rows.
            if (comboDetailList == null)
            {
                return new ToResultJson(0, "220104"); // 此商品没有设置套餐内容
            }

            // Items are checked in order and the first failure ends the method. A quantity must be
            // positive, and the goods, looked up by Id alone, must exist, not be deleted and be on
            // shelf.
            foreach (var item in comboDetailList)
            {
                if (item.Qty <= 0)
                {
                    return new ToResultJson(0, "220108", string.Format("您选择的商品[{0}]数量不是有效数字", item.GoodsName));
                }

                var goodsItem = _GoodsInfoRepository.Find(x => x.Id == item.Id);
                if (goodsItem == null)
                {
                    return new ToResultJson(0, "220105", string.Format("您选择的商品[{0}]不存在", item.GoodsName));
                }

                if (goodsItem.IsDelete == 1)
                {
                    return new ToResultJson(0, "220105", string.Format("您选择的商品[{0}]不存在", item.GoodsName));
                }

                if (goodsItem.IsShelf == 0)
                {
                    return new ToResultJson(0, "220105", string.Format("您选择的商品[{0}]已下架", item.GoodsName));
                }

                // Code and name are copied from the request item, while GoodsType comes from the
                // stored goods record.
                _ComboDetailRepository.Create(new ComboGoodsDetail()
                {
                    Id = Core.IdWorker.Current.nextId().ToString(),
                    ComboID = combo.Id,
                    CompID = _WorkContext.CompID,
                    ShopID = _WorkContext.ShopID,
                    GoodsCode = item.GoodsCode,
                    GoodsName = item.GoodsName,
                    GoodsID = item.Id,
                    Qty = item.Qty,
                    GoodsType = goodsItem.GoodsType
                });
            }

            // The log entry is written for both outcomes, with status byte 1 for a successful
            // commit and 0 otherwise.
            var result = _UnitOfWork.Commit();
            var data = result ? 1 : 0;
            CreateLog(model, null, ActionsType.Insert, I18n.T("新增套餐", "zh_CN"), "", (byte)data);
            if (data == 1)
            {
                // Evicting the cache makes the next GetCacheList reload from the repository, so
                // the new combo becomes visible.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }

            return new ToResultJson(0, "009902");
        }

        // 批量下发到分店
        public ToResultJson BatchSyncGoodsCombo(string countComboIds, string shopIds, string syncType, string priority)
        {
            var retdata = new ToResultJson();
            // Only one combo sync task (type 24) may be open per company. States 1, 4 and 5 count
            // as open, and any such task blocks a new one.
            var isExist = _DoTaskLogRepository.Contains(it =>
            (it.TaskState == 1 || it.TaskState == 4 || it.TaskState == 5) && it.CompID == _WorkContext.CompID && it.TaskType == 24);
            if (isExist)
            {
                retdata.status = 0;
                retdata.msg = "每个企业只能同时添加一个套餐下发任务";
                return retdata;
            }

            // 手动选择为总店，不选择具体套餐
            if (countComboIds == "0")
            {
                // When "0" is passed, the current shop must own at least one non-deleted combo
                // before a task is queued.
                var list = GetBaseComboGoods().Where(p => p.ShopId == _WorkContext.ShopID).ToList();
                if (list == null || !list.Any())
                {
                    retdata.status = 0;
                    retdata.msg = "总店没有商品套餐，不能下发同步！";
                    return retdata;
                }
            }

            // The four parameters are stored unparsed as JSON in MainCloumns. The task worker that
            // reads them decides their meaning.
            var taskSync = new TaskSyncCountComboDto
            {
                CountComboIds = countComboIds,
                ShopIds = shopIds,
                SyncType = syncType,
                Priority = priority
            };
            var tsk = new DoTaskLog()
            {
                MainCloumns = JsonConvert.SerializeObject(taskSync),
                TaskType = 24,
                TaskState = 1,
                IsExportDetail = 0,
                TaskName = "总部下发同步商品套餐到分店",
                ReportType = 0
            };
            // The task is queued as type 24 in state 1, and DoTaskLogService.Add's result is
            // returned as-is.
            return new DoTaskLogService(_WorkContext).Add(tsk);
        }

        /// <summary>
        /// 修改套餐
        /// </summary>
        /// <param name="model"></param>
        public ToResultJson Update(ComboGoodsInfoDto model)
        {
            // 判断同店铺下是否存在套餐名称
            if (GetAll().Any(x => x.ComboName == model.ComboName && x.Id != model.Id && x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID))
                return new ToResultJson(0, "220303"); // 同一分店下与此同名的套餐或商品记录已存在

            // ---------------------------商品编号是否重复----------------------------------------
            var isGoodsExist = _GoodsInfoRepository.GetAll(true).Any(x => x.GoodsCode == model.ComboCode && x.CompID == _WorkContext.CompID && x.IsDelete == 0 && x.Id != model.Id);
            if (isGoodsExist)
            {
                return new ToResultJson(0, "220107");
            }

            // ---------------------------商品编号副码是否重复----------------------------------------
            var codeItem = _GoodsSecondaryCodeRepository.GetAll(true).Any(x => x.SecondaryCode == model.ComboCode && x.CompID == _WorkContext.CompID && x.Id != model.Id);
            if (codeItem)
            {
                return new ToResultJson(0, "220107");
            }

            // ---------------------------商品编号货号是否重复----------------------------------------
            var specItem = _GoodsSpecsRepository.GetAll(true).Any(x => x.CompID == _WorkContext.CompID
            && x.SpecsNo == model.ComboCode && x.Id != model.Id);
            if (specItem)
            {
                return new ToResultJson(0, "220107");
            }

            // The record must belong to the current company, and the shop check stops edits of
            // another branch's combo.
            var combo = _ComboGoodsRepository.Find(p => p.Id == model.Id && p.CompID == _WorkContext.CompID);
            if (combo.ShopID != _WorkContext.ShopID) // 跨店修改
                return new ToResultJson(0, "220302"); // 不允许修改其他分店的记录

            // A snapshot taken before any field changes. It goes to CreateLog as the first
            // argument, next to the request model.
            var newcombo = combo.DeepCopyByReflect();
            // ComboCode, ComboType, owner fields and Id are left unchanged. Only the descriptive,
            // pricing and discount fields are overwritten.
            combo.ComboName = model.ComboName;
            combo.Number = model.Number;
            combo.Price = model.Price;
            combo.ComboDetail = "";
            combo.IsDiscount = model.IsDiscount;
            combo.MinDiscount = model.MinDiscount;
            combo.IsPoint = model.IsPoint;
            combo.PointType = model.PointType;
            combo.Remark = model.Remark;
            combo.Images = model.Images;
            _ComboGoodsRepository.Update(combo);

            // The detail rows are replaced wholesale: every existing row of this combo in this
            // shop is deleted, then recreated from the request JSON.
            var detaillist = _ComboDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.ComboID == model.Id, null, true);
            foreach (var item in detaillist)
            {
                _ComboDetailRepository.Delete(item);
            }

            // 获取所有商品
            var comboDetailList = JsonConvert.DeserializeObject<List<GoodsDetailDto>>(model.ComboDetail);
            if (comboDetailList == null)
            {
                return new ToResultJson(0, "220104"); // 此商品没有设置套餐内容
            }

            // Validation matches Create: the first non-positive quantity, or missing, deleted or
            // unshelved goods, returns before Commit.
            foreach (var item in comboDetailList)
            {
                if (item.Qty <= 0)
                {
                    return new ToResultJson(0, "220108", string.Format("您选择的商品[{0}]数量不是有效数字", item.GoodsName));
                }

                var goodsItem = _GoodsInfoRepository.Find(x => x.Id == item.Id);
                if (goodsItem == null)
                {
                    return new ToResultJson(0, "220105", string.Format("您选择的商品[{0}]不存在", item.GoodsName));
                }

                if (goodsItem.IsDelete == 1)
                {
                    return new ToResultJson(0, "220105", string.Format("您选择的商品[{0}]不存在", item.GoodsName));
                }

                if (goodsItem.IsShelf == 0)
                {
                    return new ToResultJson(0, "220105", string.Format("您选择的商品[{0}]已下架", item.GoodsName));
                }

                // New rows point at model.Id, which is the existing combo's Id.
                _ComboDetailRepository.Create(new ComboGoodsDetail()
                {
                    Id = Core.IdWorker.Current.nextId().ToString(),
                    ComboID = model.Id,
                    CompID = _WorkContext.CompID,
                    ShopID = _WorkContext.ShopID,
                    GoodsCode = item.GoodsCode,
                    GoodsName = item.GoodsName,
                    GoodsID = item.Id,
                    Qty = item.Qty,
                    GoodsType = goodsItem.GoodsType
                });
            }

            var result = _UnitOfWork.Commit() ? 1 : 0;
            if (result == 1)
            {
                // The success message records the shop, the operator and a localised "success"
                // word.
                var msg = string.Format("商品套餐修改{2}，分店【{0}】，操作员【{1}】", _WorkContext.ShopName, _WorkContext.UserName, I18n.T("成功", "zh_CN"));
                CreateLog(newcombo, model, ActionsType.Update, I18n.T("商品组合套餐", "zh_CN"), msg, (byte)result);
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }

            // On a failed commit a log entry with status 0 is still written, and 009902 is
            // returned.
            CreateLog(newcombo, model, ActionsType.Delete, I18n.T("商品组合套餐", "zh_CN"), "删除失败", (byte)result);
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除套餐
        /// </summary>
        /// <param name="id"></param>
        public ToResultJson Delete(string id)
        {
            // The combo is fetched within the company. Deleting another shop's combo is refused
            // with 220301.
            var model = _ComboGoodsRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (model.ShopID != _WorkContext.ShopID) // 跨店删除
                return new ToResultJson(0, "220301"); // 不允许删除其他分店的记录

            // 判断套餐是否已被订单使用
            var ishave = _GarvetraDapperHelper.Instance.Single<int>($"SELECT EXISTS(SELECT 1 FROM `tbl_order_detail` a LEFT JOIN `tbl_order_log` b ON a.`OrderID` = b.`Id` AND a.`CompID` = b.`CompID` WHERE b.`IsResting` != 1 AND b.`Status` != 5 AND a.`GoodsID` = '{model.Id}' AND a.`CompID` = {_WorkContext.CompID} LIMIT 1) as ishave");
            if (ishave == 1)
            {
                // A combo still used by such orders cannot be deleted.
                return new ToResultJson(0, "220210");
            }

            // The delete is soft: the row stays with IsDelete 1, and GetAll and the lookups below
            // filter it out.
            model.IsDelete = 1;
            _ComboGoodsRepository.Update(model);
            var ret = _UnitOfWork.Commit() ? new ToResultJson(1, "000000")
            : new ToResultJson(0, "009902");
            // The log status byte is ret.status, so it is 1 for a successful commit and 0
            // otherwise.
            CreateLog(null, model, ActionsType.Delete, I18n.T("商品组合套餐", "zh_CN"), string.Format("删除商品套餐【{2}】，分店【{0}】，操作员【{1}】", _WorkContext.ShopName, _WorkContext.UserName, model.ComboName), (byte)ret.status);
            if (ret.status == 1)
            {
                RemoveCacheList();
            }

            return ret;
        }

        /// <summary>
        /// 获取套餐信息通过Id
        /// </summary>
        /// <param name="id"></param>
        public ComboInfo GetByID(string id)
        {
            // Searches the cached combos of the whole company, not just the current shop. Returns
            // null when no live combo has this Id.
            return GetAll().FirstOrDefault(p => p.IsDelete == 0 && p.Id == id);
        }

        /// <summary>
        /// 获取套餐信息通过编号
        /// </summary>
        /// <param name="combocode"></param>
        public ComboInfo GetByComboCode(string combocode)
        {
            // Codes are unique only per shop, so several shops may share one. This returns the
            // first live match in cache order, from any shop.
            return GetAll().FirstOrDefault(p => p.IsDelete == 0 && p.ComboCode == combocode);
        }

        /// <summary>
        ///     获取套餐信息【分页，自动处理删除记录】
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="model"></param>
        /// <param name="total"></param>
        public List<ComboInfo> GetPaged(int pageIndex, int pageSize, ComboInfo model, out int total)
        {
            // Works on the cached list, filtered in memory. Rows with a blank name are skipped
            // along with deleted ones.
            var data = GetCacheList().AsEnumerable();
            data = data.Where(p => p.IsDelete == 0 && !string.IsNullOrEmpty(p.ComboName));
            // A ShopID of "0" or empty means all shops of the company. Any other value restricts
            // the results to that shop.
            if (model.ShopID != "0" && !string.IsNullOrEmpty(model.ShopID))
            {
                data = data.Where(p => p.ShopID == model.ShopID);
            }

            if (!string.IsNullOrEmpty(model.ComboName))
            {
                // ComboName here is a search term, matched as a substring of either the code or
                // the name.
                data = data.Where(p => p.ComboCode.Contains(model.ComboName) || p.ComboName.Contains(model.ComboName));
            }

            total = data.Count();
            // Newest first by textual Id order. pageIndex is 1-based, as in PageList.
            return data.OrderByDescending(p => p.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool isExist()
        {
            // Queries the repository directly instead of the cache, so it reflects stored data
            // even when the cache is stale.
            return _ComboGoodsRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
        }

        /// <summary>
        ///     获取套餐缓存列表【包括已删，默认不包括】
        /// </summary>
        public List<ComboInfo> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
                return GetCacheList();
            // With includeDelete true, the cached list is returned as GetCacheList gives it.
            // Otherwise a new list holding only live combos is returned.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        public List<ComboInfo> GetInitList()
        {
            // Deleted combos are included here. Each combo gets its detail rows attached as JSON.
            var list = GetCacheList();
            var ids = list.Select(m => m.Id);
            // All detail rows of the listed combos are loaded in one query, then matched to each
            // combo in memory.
            var detailList = _ComboDetailRepository.Get(m=>m.CompID == _WorkContext.CompID && ids.Contains(m.ComboID), null, false);
            foreach (var item in list)
            {
                var detail = detailList.Where(m => m.ComboID == item.Id).ToList();
                // Overwrites ComboDetail on the items GetCacheList returned, replacing the empty
                // string stored by Create and Update with a JSON array of detail rows.
                item.ComboDetail = detail.ToJson();
            }
            return list;
        }

        public List<ComboInfo> GetPosInitList()
        {
            // Same as GetInitList but for live combos only. It returns early on an empty list, so
            // no detail query runs with empty ids.
            var list = GetCacheList().Where(p => p.IsDelete == 0).ToList();
            if (list == null || !list.Any())
                return new List<ComboInfo>();
            var ids = list.Select(m => m.Id).ToArray();
            var detailList = _ComboDetailRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.ComboID), null, false);
            foreach (var item in list)
            {
                var detail = detailList.Where(m => m.ComboID == item.Id).ToList();
                item.ComboDetail = detail.ToJson();
            }
            return list;
        }

        /// <summary>
        /// Fetches the detail rows of the given combos within the current company. A null or empty
        /// list returns an empty result without querying.
        /// </summary>
        public List<ComboGoodsDetail> GetPosInitDetailList(List<ComboInfo> list)
        {
            if (list == null || !list.Any())
                return new List<ComboGoodsDetail>();
            var ids = list.Select(m => m.Id).ToArray();
            return _ComboDetailRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.ComboID), null, true);
        }

        /// <summary>
        ///     获取套餐缓存
        /// </summary>
        public List<ComboInfo> GetCacheList()
        {
            // The key is built from the lower-cased company code: code "ABC" gives
            // "abc:ComboGoods:All". On a miss, GetList loads every combo of the company, deleted
            // ones included.
            var key = $"{_WorkContext.CompCode.ToLower()}:ComboGoods:All";
            return LuckCache.CacheInstance.Get<List<ComboInfo>>(key, () => GetList());
        }

        public void RemoveCacheList()
        {
            // Must build exactly the same key as GetCacheList, or the eviction would miss the
            // cached entry.
            var key = $"{_WorkContext.CompCode.ToLower()}:ComboGoods:All";
            LuckCache.CacheInstance.Remove(key);
        }

        private List<ComboInfo> GetList()
        {
            // The repository query is scoped only by company, so all shops and all deleted rows
            // end up in the cache.
            return _ComboGoodsRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }

        /// <summary>
        ///     获取商品套餐列表
        /// </summary>
        /// <returns></returns>
        public List<ComboGoodsInfoOutDto> GetListPage(int pageIndex, int pageSize, string comboName, out int total)
        {
            // Lists the current shop's live, named combos. The search term matches the code
            // exactly, or a substring of the name.
            var data = GetCacheList().AsEnumerable();
            data = data.Where(p => p.IsDelete == 0 && !string.IsNullOrEmpty(p.ComboName));
            data = data.Where(p => p.ShopID == _WorkContext.ShopID);
            if (!string.IsNullOrEmpty(comboName))
            {
                data = data.Where(p => p.ComboCode == comboName || p.ComboName.Contains(comboName));
            }

            total = data.Count();
            // Paged newest first by textual Id, with pageIndex 1-based: page 2 with size 10
            // returns rows 11 to 20.
            return data.OrderByDescending(p => p.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize)
                .Select(p => new ComboGoodsInfoOutDto
                {
                    Id = p.Id,
                    ComboCode = p.ComboCode,
                    ComboName = p.ComboName,
                    Price = p.Price,
                    Number = p.Number,
                    ComboType = p.ComboType,
                    Images = p.Images
                }).ToList();
        }

        /// <summary>
        /// 获取套餐数据通过Id
        /// </summary>
        /// <param name="id"></param>
        public ComboGoodsDetailOutDto GetDataByID(string id)
        {
            // 排除删除的
            ComboInfo data = _ComboGoodsRepository.Single(p => p.IsDelete == 0 && p.Id == id && p.CompID == _WorkContext.CompID, true);
            // Returns null when no live combo of this company has the Id, or when the found
            // record's Id is empty.
            if (data != null && !string.IsNullOrEmpty(data.Id))
            {
                ComboGoodsDetailOutDto comboGoodsDetailOutDto = new ComboGoodsDetailOutDto();
                // ValueInjecter copies the header properties whose names and types match onto the
                // output DTO.
                comboGoodsDetailOutDto.InjectFrom(data);
                List<ComboDetailOutputDto> comboDetail = new List<ComboDetailOutputDto>();
                //此套餐下所有商品
                var comboDetails = _ComboDetailRepository.Get(m => m.ComboID == id && m.CompID == _WorkContext.CompID, null, true);
                //所有商品
                foreach (var councDe in comboDetails)
                {
                    // Makes one GoodsInfoService lookup per detail row, so the cost grows with the
                    // number of items in the combo.
                    var goodsDto = new GoodsInfoService(_WorkContext).GetGoodsID(councDe.GoodsID, false, "0");
                    ComboDetailOutputDto comboDetailOutputDto = new ComboDetailOutputDto();
                    // The output Id is the goods Id, not the detail-row Id. Qty comes from the
                    // detail row, while name, code, price and unit come from the current goods
                    // record.
                    comboDetailOutputDto.Id = councDe.GoodsID;
                    comboDetailOutputDto.GoodsName = goodsDto.GoodsName;
                    comboDetailOutputDto.GoodsCode = goodsDto.GoodsCode;
                    comboDetailOutputDto.Images = goodsDto.Images;
                    comboDetailOutputDto.GoodsType = goodsDto.GoodsType;
                    comboDetailOutputDto.IsWeighable = goodsDto.IsWeighable;
                    // Type labels are checked in priority order: GoodsType 5 combo, 4 count-based,
                    // 3 time-based, 2 service, then SpecsType 1 multi-spec, then IsWeighable 1
                    // weighed, else normal. For example, GoodsType 2 with IsWeighable 1 is
                    // labelled service.
                    if (goodsDto.GoodsType == 5)
                    {
                        comboDetailOutputDto.GoodsTypeName = "套餐";
                    }
                    else if (goodsDto.GoodsType == 4)
                    {
                        comboDetailOutputDto.GoodsTypeName = "计次";
                    }
                    else if (goodsDto.GoodsType == 3)
                    {
                        comboDetailOutputDto.GoodsTypeName = "计时";
                    }
                    else if (goodsDto.GoodsType == 2)
                    {
                        comboDetailOutputDto.GoodsTypeName = "服务";
                    }
                    else if (goodsDto.SpecsType == 1)
                    {
                        comboDetailOutputDto.GoodsTypeName = "多规格";
                    }
                    else if (goodsDto.IsWeighable == 1)
                    {
                        comboDetailOutputDto.GoodsTypeName = "称重";
                    }
                    else
                    {
                        comboDetailOutputDto.GoodsTypeName = "普通";
                    }
                    comboDetailOutputDto.MeasureUnit = goodsDto.MeasureUnit;
                    comboDetailOutputDto.Price = goodsDto.Price;
                    comboDetailOutputDto.Qty = councDe.Qty;
                    comboDetail.Add(comboDetailOutputDto);
                }

                comboGoodsDetailOutDto.ComboDetail = comboDetail;
                return comboGoodsDetailOutDto;
            }

            // Reached when the combo was not found, so the caller must handle a null result.
            return null;
        }
    }
}
