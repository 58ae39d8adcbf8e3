/*
 * Manages count-based combo packages for the current company and shop: a combo header plus one
 * detail row per selected goods. It covers listing, a paged SQL query, create, edit, enable
 * toggle, logical delete, a detail view, queuing a sync task to shops, and the lists sent to
 * clients. Header reads go through GetAll/GetCacheList, a per-company cache filled by GetList on a
 * miss. After each successful commit that changes headers, RemoveCacheList clears that cache so
 * the next read reloads from the database. Writes are staged on repositories that share the unit
 * of work and are saved by one Commit, after which CreateLog records the before/after state and a
 * result byte (1 success, 0 failure).
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using System.Data;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain;
using Newtonsoft.Json;
using Luck.Common.Core;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application.Goods
{
    /// <summary>
    /// 充次套餐服务
    /// </summary>
    public class CountComboGoodsService : ServiceBase
    {
        #region  依赖注入
        private readonly ICountComboInfoRepository _CountComboInfoRepository;
        private readonly ICountComboDetailRepository _CountComboDetailRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsSecondaryCodeRepository _GoodsSecondaryCodeRepository;
        private readonly IDoTaskLogRepository _DoTaskLogRepository;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public CountComboGoodsService(Luck.Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // All five repositories are built on the same unit-of-work write and read contexts, so
            // inserts, updates and deletes staged on any of them are saved together by a single
            // _UnitOfWork.Commit call.
            _CountComboInfoRepository = new CountComboInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _CountComboDetailRepository = new CountComboDetailRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _GoodsSecondaryCodeRepository = new GoodsSecondaryCodeRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            _DoTaskLogRepository = new DoTaskLogRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }
        #endregion

        /// <summary>
        /// 取得充次套餐的基础信息
        /// </summary>
        /// <returns></returns>
        public List<BaseCountComboGoodsInfoDto> GetBaseCountComboGoods()
        {
            // Reads the cached non-deleted headers of the whole company, not just the current
            // shop; callers such as BatchSyncCountCombo filter by ShopId themselves.
            return GetAll(false).Select(x => new BaseCountComboGoodsInfoDto
            {
                Id = x.Id,
                ComboCode = x.ComboCode,
                ComboName = x.ComboName,
                ShopId = x.ShopID
            }).ToList();
        }
        /// <summary>
        /// 充次套餐分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <param name="IsEnable"></param>
        /// <returns></returns>
        public List<CountComboGoodsDto> GetGoodsCountComboPage(int page, int rows, out int total, string key = "", string IsEnable = "")
        {
            var builder = new StringBuilder();
            builder.Append(@" select cc.Id,cc.ComboCode,cc.ComboName,cc.ComboImg,cc.Price,cc.Number,cc.TotalNum,cc.IsPoint,cc.PointType,cc.Remark,cc.ShopID,sh.ShopName,cc.IsEnable ");
            // The LEFT JOIN keeps combos whose shop row is missing; ShopName then comes back null.
            builder.Append(@" from tbl_count_combo cc LEFT JOIN tbl_shop sh on cc.ShopID=sh.Id and cc.CompID=sh.CompID ");
            // The company id is written into the SQL text, and IsDelete=0 hides logically deleted
            // combos from the page.
            builder.AppendFormat(@" where cc.CompID={0} and cc.IsDelete=0 ", this._WorkContext.CompID);
            //是否启用
            if (!string.IsNullOrWhiteSpace(IsEnable))
            {
                // This filter is only added when IsEnable is non-blank; its string value is bound
                // through the @IsEnable parameter.
                builder.Append(@" and cc.IsEnable =@IsEnable ");
            }
            //关键字
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The key matches either the exact combo code or any name containing it, because
                // LikeKey wraps the key in % on both sides, e.g. key "A1" gives "%A1%".
                builder.Append(@" and (cc.ComboCode =@Key or cc.ComboName like @LikeKey) ");
            }
            //店铺--只能查看当前选择店铺
            builder.AppendFormat(@" and cc.ShopID='{0}' ", _WorkContext.ShopID);
            builder.Append(" ORDER BY cc.CreateTime desc ");
            // The offset is (page - 1) * rows, e.g. page 3 with rows 20 gives LIMIT 40,20; page 0
            // and page 1 both give LIMIT 0,rows.
            string limit = string.Format(@" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // The ordered query is wrapped in a derived table and limited. The MySQL
            // SQL_CALC_FOUND_ROWS / FOUND_ROWS() pair returns, in a second result set, the row
            // count ignoring the LIMIT, which GetPaged reads into total.
            string select_sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + builder.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            var sqlParameters = new { IsEnable = IsEnable, Key = key, LikeKey = "%" + key + "%" };
            total = 0;
            var details = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<CountComboGoodsDto>(select_sql, out total, sqlParameters);
            // An empty list is returned instead of null when nothing matches.
            if (details == null || !details.Any())
            {
                return new List<CountComboGoodsDto>();
            }
            return details;
        }
        /// <summary>
        /// 设置充次套餐启用禁用
        /// </summary>
        /// <param name="id"></param>
        /// <param name="IsEnable"></param>
        /// <returns></returns>
        public ToResultJson SetCountComboByIsEnable(string id, int IsEnable)
        {
            // The lookup runs over the company's cached non-deleted combos. Unlike update and
            // delete, there is no check here that the combo belongs to the current shop.
            var info = GetAll(false).Where(p => p.Id == id).FirstOrDefault();
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "充次套餐信息不存在");
            }
            // The deep copy is taken before IsEnable changes, so the log receives the pre-change
            // state.
            var oldCountCombo = info.DeepCopyByReflect();
            info.IsEnable = IsEnable;
            info.Modify(_WorkContext.User);
            _CountComboInfoRepository.Update(info);
            // Commit's bool is mapped to 1/0 so it can be passed to CreateLog as a byte status and
            // tested below.
            var result =this._UnitOfWork.Commit()==true?1:0;//（save结果:0失败，1成功）
            // The log is written whether the commit succeeded or failed.
            CreateLog(oldCountCombo, info, ActionsType.Edit, "充次套餐".T("zh_CN"), "设置是否启用", (byte)result);
            if (result == 1)
            {
                // The cache is removed only after a successful commit, so the next GetAll reloads
                // the new IsEnable value from the database.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 保存充次套餐
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson CreateGoodsCountCombo(CountComboGoodsInputDto model)
        {
            // The name and code checks compare against non-deleted combos of this company and this
            // shop only, so the same name or code may exist in another shop.
            var countCombos = GetAll(false);
            //验证套餐名称是否已存在
            if (countCombos.Any(x => x.ComboName == model.ComboName && x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID))
            {
                return new ToResultJson(0, "220501", "套餐名称已存在");
            }
            //验证套餐编号是否已存在
            if (countCombos.Any(x => x.ComboCode == model.ComboCode && x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID))
            {
                return new ToResultJson(0, "220502", "套餐编号已存在");
            }
            // The combo code must also not collide with any goods code or goods secondary code in
            // the company. The same goods list is reused below to validate the selected details.
            var goodsInfos = _GoodsInfoRepository.GetAll(true);
            //验证套餐编号是否已存在
            if (goodsInfos.Any(x => x.GoodsCode == model.ComboCode && x.CompID == _WorkContext.CompID))
            {
                return new ToResultJson(0, "220503", "套餐编号和商品编号重复");
            }
            //验证套餐编号是否已存在
            if (_GoodsSecondaryCodeRepository.GetAll(true).Any(x => x.SecondaryCode == model.ComboCode && x.CompID == _WorkContext.CompID))
            {
                return new ToResultJson(0, "220504", "套餐编号和商品副码重复");
            }
            var countCombo = new CountComboInfo();
            // The new Id is generated up front because each detail row created below points to it
            // through ComboID.
            countCombo.Id = IdWorker.Current.nextId();
            countCombo.ComboCode = model.ComboCode;
            // Only the name is trimmed before storing; the code is stored as given.
            countCombo.ComboName = model.ComboName.Trim();
            countCombo.ComboImg =  model.ComboImg;
            countCombo.Number = model.Number;
            countCombo.TotalNum = model.TotalNum;
            countCombo.Price = model.Price;
            countCombo.IsPoint = model.IsPoint;
            countCombo.IsEnable = model.IsEnable;
            countCombo.PointType = model.PointType;
            countCombo.Remark = model.Remark;
            countCombo.CompID = _WorkContext.CompID;
            countCombo.ShopID = _WorkContext.ShopID;
            countCombo.CreateUid = _WorkContext.UID;
            countCombo.Create(_WorkContext.User);
            // Create only stages the insert. Nothing is persisted until the Commit after the loop,
            // and each early return below ends the method without committing.
            _CountComboInfoRepository.Create(countCombo);
            // A null detail list is rejected, but an empty list passes and produces a combo with
            // no details.
            if (model.ComboDetail == null)
            {
                return new ToResultJson(0, "009905", "计次套餐必须选择商品");
            }
            foreach (var item in model.ComboDetail)
            {
                //获取选择的商品
                var goods = goodsInfos.Where(p => p.Id == item.GoodsID && p.IsDelete == 0 && p.IsGift == 0).FirstOrDefault();
                if (goods == null)
                {
                    return new ToResultJson(0, "220105", $"您选择的商品[{item.GoodsName}]不存在");
                }
                if (goods.IsShelf == 0)
                {
                    return new ToResultJson(0, "220105", $"您选择的商品[{goods.GoodsName}]已下架");
                }
                // Qty must be positive, with -99 as the one accepted non-positive value: 5 passes,
                // -99 passes, 0 and -1 are rejected.
                if (item.Qty <= 0 && item.Qty != -99)
                {
                    return new ToResultJson(0, "220108", $"您选择的商品[{goods.GoodsName}]计次数量不是有效数字");
                }
                var comboDetail = new CountComboDetail();
                comboDetail.Id = IdWorker.Current.nextId();
                comboDetail.ComboID = countCombo.Id;
                comboDetail.GoodsID = item.GoodsID;
                comboDetail.Qty = item.Qty;
                // EffectiveValue and EffectiveType are copied from the input without validation.
                comboDetail.EffectiveValue = item.EffectiveValue;
                comboDetail.EffectiveType = item.EffectiveType;
                comboDetail.CompID = _WorkContext.CompID;
                comboDetail.ShopID = _WorkContext.ShopID;
                _CountComboDetailRepository.Create(comboDetail);
            }
            var result =this._UnitOfWork.Commit()==true?1:0;//（save结果:0失败，1成功）
            // The input model is logged as the old-state argument with null as the new state, and
            // the log is written whether or not the commit succeeded.
            CreateLog(model, null, ActionsType.Add, "新增计次套餐".T("zh_CN"), "", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 编辑充次套餐
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateGoodsCountCombo(CountComboGoodsInputDto model)
        {
            // The name check excludes the combo being edited through x.Id != model.Id. The code is
            // not re-checked, because ComboCode is never assigned during an edit.
            if (GetAll(false).Any(x => x.ComboName == model.ComboName && x.Id != model.Id && x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID))
            {
                return new ToResultJson(0, "220501", "套餐名称已存在");
            }
            var goodsInfos = _GoodsInfoRepository.GetAll(true);
            // Find filters by company only, so a combo of another shop is found and then rejected
            // with 220302 by the shop check.
            var entity = _CountComboInfoRepository.Find(p => p.Id == model.Id && p.CompID == _WorkContext.CompID);
            if (entity == null)
            {
                return new ToResultJson(0, "009905", "充次套餐信息不存在");
            }
            //加判断--店铺验证
            if (entity.ShopID != _WorkContext.ShopID)
            {
                return new ToResultJson(0, "220302", "修改失败,该套餐不属于该店铺添加");
            }
            // The snapshot before mutation becomes the old state in the edit log.
            var oldCountCombo = entity.DeepCopyByReflect();
            entity.ComboName = model.ComboName;
            entity.Number = model.Number;
            entity.TotalNum = model.TotalNum;
            entity.Price = model.Price;
            entity.IsPoint = model.IsPoint;
            entity.IsEnable = model.IsEnable;
            entity.PointType = model.PointType;
            entity.Remark = model.Remark;
            entity.ComboImg = model.ComboImg;
            entity.Modify(_WorkContext.User);
            // ComboCode, CompID and ShopID keep their stored values; only the descriptive and
            // pricing fields above are overwritten.
            _CountComboInfoRepository.Update(entity);
            //先删除原充次套餐详细
            var countComboDetails = _CountComboDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.ComboID == model.Id);
            foreach (var detail in countComboDetails)
            {
                _CountComboDetailRepository.Delete(detail);
            }
            if (model.ComboDetail == null)
            {
                return new ToResultJson(0, "009905", "计次套餐必须选择商品");
            }
            foreach (var item in model.ComboDetail)
            {
                //获取选择的商品
                var goods = goodsInfos.Where(p => p.Id == item.GoodsID && p.IsDelete == 0 && p.IsGift == 0).FirstOrDefault();
                if (goods == null)
                {
                    return new ToResultJson(0, "220105", $"您选择的商品[{item.GoodsName}]不存在");
                }
                if (goods.IsShelf == 0)
                {
                    return new ToResultJson(0, "220105", $"您选择的商品[{goods.GoodsName}]已下架");
                }
                if (item.Qty <= 0 && item.Qty != -99)
                {
                    return new ToResultJson(0, "220108", $"您选择的商品[{goods.GoodsName}]计次数量不是有效数字");
                }
                var comboDetail = new CountComboDetail();
                comboDetail.Id = IdWorker.Current.nextId();
                comboDetail.ComboID = entity.Id;
                comboDetail.GoodsID = item.GoodsID;
                comboDetail.Qty = item.Qty;
                comboDetail.EffectiveValue = item.EffectiveValue;
                comboDetail.EffectiveType = item.EffectiveType;
                comboDetail.CompID = _WorkContext.CompID;
                comboDetail.ShopID = _WorkContext.ShopID;
                _CountComboDetailRepository.Create(comboDetail);
            }
            int result = this._UnitOfWork.Commit()==true?1:0;//（save结果:0失败，1成功）
            // The log text embeds the translated success or failure word, the shop name and the
            // operator name from the work context.
            var content = $"计次套餐修改{(result == 1 ? "成功".T("zh_CN") : "失败".T("zh_CN"))}，分店【{_WorkContext.ShopName}】，操作员【{_WorkContext.UserName}】";
            CreateLog(oldCountCombo, model, ActionsType.Edit, "修改计次套餐".T("zh_CN"), content, (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 查询充次套餐详情
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public CountComboGoodsOutDto FindCountComboGoodsInfo(string Id)
        {
            // Deleted combos are excluded, but there is no shop filter, so any shop in the company
            // can read a combo.
            var entity = _CountComboInfoRepository.Find(p => p.IsDelete == 0 && p.Id == Id && p.CompID == _WorkContext.CompID);
            if (entity == null)
            {
                return null;
            }
            var model = new CountComboGoodsOutDto();
            // ValueInjecter's InjectFrom copies header properties whose names and types match from
            // the entity into the output DTO.
            model.InjectFrom(entity);
            var comboDetails = new List<CountComboGoodsDetailOutDto>();
            var countComboDetails = _CountComboDetailRepository.Get(x => x.ComboID == entity.Id && x.CompID == _WorkContext.CompID);
            // A null detail result yields the header with an empty ComboDetail list rather than a
            // null one.
            if (countComboDetails == null)
            {
                model.ComboDetail = comboDetails;
                return model;
            }
            var ccgoodsids = countComboDetails.Select(p => p.GoodsID).ToArray();
            // All goods referenced by the details are fetched in one query, then matched per
            // detail in memory.
            var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && ccgoodsids.Contains(p.Id));
            foreach (var item in countComboDetails)
            {
                var goodsInfo = goodsInfos.FirstOrDefault(p => p.Id == item.GoodsID);
                // Details whose goods are not found in the company are dropped from the output
                // without an error.
                if (goodsInfo != null)
                {
                    var countComboDetail = new CountComboGoodsDetailOutDto();
                    // uuid carries the detail row's own Id, while GoodsID identifies the goods.
                    countComboDetail.uuid = item.Id;
                    countComboDetail.GoodsID = item.GoodsID;
                    countComboDetail.GoodsName = goodsInfo.GoodsName;
                    countComboDetail.GoodsCode = goodsInfo.GoodsCode;
                    countComboDetail.Images = goodsInfo.Images;
                    countComboDetail.Qty = item.Qty;
                    countComboDetail.Price = goodsInfo.Price;
                    countComboDetail.EffectiveValue = item.EffectiveValue;
                    countComboDetail.EffectiveType = item.EffectiveType;
                    comboDetails.Add(countComboDetail);
                }
            }
            model.ComboDetail = comboDetails;
            return model;
        }

        /// <summary>
        /// 批量同步充次套餐到分店
        /// </summary>
        /// <param name="countComboIds"></param>
        /// <param name="shopIds"></param>
        /// <param name="syncType"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ToResultJson BatchSyncCountCombo(string countComboIds, string shopIds, string syncType, string priority)
        {
            //每个企业只允许同时添加一个下发任务
            var toResultJson = new Garvetra.Core.ToResultJson();
            // Any task of type 23 for this company in state 1, 4 or 5 blocks a new one. The task
            // added below starts in state 1, so it blocks later requests until its state changes.
            if (_DoTaskLogRepository.Contains(it => (it.TaskState == 1 || it.TaskState == 4 || it.TaskState == 5) && it.CompID == _WorkContext.CompID && it.TaskType == 23))
            {
                toResultJson.status = 0;
                toResultJson.msg = "每个企业只能同时添加一个套餐下发任务";
                return toResultJson;
            }
            // The value "0" stands for all combos. In that case the current shop must own at least
            // one non-deleted combo; ToList never returns null, so only the Any check can fail.
            if (countComboIds == "0")
            {
                var countComboList = GetBaseCountComboGoods().Where(p => p.ShopId == _WorkContext.ShopID).ToList();
                if (countComboList == null || !countComboList.Any())
                {
                    toResultJson.status = 0;
                    toResultJson.msg = $"总店没有充次套餐，不能下发同步！";
                    return toResultJson;
                }
            }
            // The ids, shops, sync type and priority are kept as raw strings and serialized to
            // JSON into MainCloumns for the task processor; none of them is parsed here.
            var parameters = new TaskSyncCountComboDto()
            {
                CountComboIds = countComboIds,
                ShopIds = shopIds,
                SyncType = syncType,
                Priority = priority
            };
            // The result of DoTaskLogService.Add is returned directly, so the sync itself does not
            // run in this call.
            return new DoTaskLogService(_WorkContext).Add(new DoTaskLog()
            {
                MainCloumns = JsonConvert.SerializeObject(parameters),
                TaskType = 23,
                TaskState = 1,
                IsExportDetail = 0,
                TaskName = "总部下发同步充次套餐到分店",
                ReportType=0,
            });
        }
        /// <summary>
        /// 删除充次套餐(逻辑删除)
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DeteleCountCombo(string Id)
        {
            // Find does not filter on IsDelete, so an already deleted combo is found and marked
            // deleted again.
            var market = _CountComboInfoRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            if (market == null)
            {
                return new ToResultJson(0, "009905", "充次套餐信息不存在");
            }
            // A combo owned by another shop is rejected with code 220301 and no message.
            if (market.ShopID != _WorkContext.ShopID)
            {
                return new ToResultJson(0, "220301");
            }
            // This is a logical delete: the header row stays with IsDelete = 1, its detail rows
            // are left unchanged, and Remove stamps the user.
            market.IsDelete = 1;
            market.Remove(_WorkContext.User);
            _CountComboInfoRepository.Update(market);
            var result = this._UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            // The translated template receives the success or failure word, and the log status
            // reuses result.status (1 or 0).
            CreateLog(null, market, ActionsType.Delete, "计次套餐".T("zh_CN"), string.Format("删除计次套餐{0}".T("zh_CN"), result.status == 1 ? "成功" : "失败"), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            return result;
        }
        /// <summary>
        /// 同步到客户端
        /// </summary>
        /// <returns></returns>
        public List<CountComboInfo> GetPosInitList()
        {
            // The list comes from the company-wide cache, so it holds non-deleted combos of every
            // shop in the company, not only the current one.
            var sourcelist = GetCacheList().Where(p => p.IsDelete == 0).ToList();
            if (sourcelist == null || !sourcelist.Any())
            {
                return new List<CountComboInfo>();
            }
            return sourcelist;
        }
        /// <summary>
        /// 同步到客户端
        /// </summary>
        /// <returns></returns>
        public List<CountComboDetail> GetPosInitDetailList(List<CountComboInfo> list)
        {
            // A null or empty input returns an empty list without querying.
            if (list == null || !list.Any())
            {
                return new List<CountComboDetail>();
            }
            var ids = list.Select(m => m.Id).ToArray();
            // Details are selected by parent combo Id within the company; the detail rows' own
            // ShopID is not filtered.
            return _CountComboDetailRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.ComboID));
        }
        #region 通用
        /// <summary>
        /// 取得全部
        /// </summary>
        /// <returns></returns>
        public List<CountComboInfo> GetAll(bool includeDelete = false)
        {
            //memory 缓存
            if (includeDelete)
            {
                // With includeDelete true, the cached list, which also holds logically deleted
                // rows, is returned unfiltered.
                return GetCacheList();
            }
            // The default path filters out IsDelete rows from the cached list on every call.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }
        public List<CountComboInfo> GetCacheList()
        {
            // The key is per company, e.g. CompCode "ABC" gives "abc:CountComboGoods:All".
            // RemoveCacheList must build the identical string, or invalidation would miss this
            // entry.
            string key = string.Format("{0}:CountComboGoods:All", _WorkContext.CompCode.ToLower());
            // On a cache miss, the factory calls GetList, so the database is queried only when the
            // key is absent.
            return LuckCache.CacheInstance.Get<List<CountComboInfo>>(key, () => this.GetList());
        }

        public void RemoveCacheList()
        {
            // Removing the key forces the next GetCacheList to reload all of the company's combos
            // through GetList.
            string key = string.Format("{0}:CountComboGoods:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(key);
        }



        /// <summary>
        /// 缓存表数据
        /// </summary>
        /// <returns></returns>
        private List<CountComboInfo> GetList()
        {
            // All combos of the company are loaded, deleted ones included, with no shop filter;
            // GetAll and the other callers filter afterwards.
            return _CountComboInfoRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
