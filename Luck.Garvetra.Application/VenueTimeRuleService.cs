/*
 * Manages the timing rules of venues per shop, kept per company and read through a cached list.
 * Listing, detail, title checks and edit lookups all filter that list by the current ShopID and
 * IsDelete == 0. Saving checks that the title is unique in the shop, then creates or updates the
 * rule and commits. Deletion is soft: it sets IsDelete and the delete stamps, and it is refused
 * while a non-deleted venue of the company still references the rule through RuleID. Every write
 * path clears the cache, so the next GetCacheList reloads from the repository.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO.Venue;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 场馆计时规则
    /// </summary>
    public class VenueTimeRuleService : ServiceBase
    {
        /// <summary>
        /// 仓储
        /// </summary>
        private readonly IVenueTimeRuleRepository _VenueTimeRuleRepository;
        /// <summary>
        /// 场地设置
        /// </summary>
        private readonly IVenueInfoRepository _VenueInfoRepository;             

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="_WorkContext"></param>
        public VenueTimeRuleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both repositories are built on the same unit of work contexts, so one
            // _UnitOfWork.Commit persists changes made through either.
            _VenueTimeRuleRepository = new VenueTimeRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _VenueInfoRepository = new VenueInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #region 查询数据列表
        /// <summary>
        /// 查询数据列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<VenueTimeRuleDto> GetVenueTimeRulePage(int page,int rows,out int total)
        {
            // The cache is cleared before every paged read, so paging always reloads the rows from
            // the repository.
            RemoveCacheList();
            var query = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            total = query.Count();
            // Pages are 1-based and sorted newest CreateTime first. For example, page 2 with rows
            // 10 skips 10 and takes the next 10. Total counts the filtered rows before paging.
            var list = query.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows);
            var result = list.Select(p => new VenueTimeRuleDto
            {
                Id=p.Id,
                Title=p.Title,
                Price=p.Price,
                Specials=p.Specials
            }).ToList();
            return result;
        }
        #endregion

        #region 场馆计时列表
        /// <summary>
        /// 场馆计时列表
        /// </summary>
        /// <returns></returns>
        public List<VenueTimeRuleSelDto> GetVenueTimeRuleList()
        {
            var query = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            // A shop with no rules yields an empty list from the projection.
            if (query!=null)
            {
                var result = query.Select(p => new VenueTimeRuleSelDto
                {
                    Id=p.Id,
                    Title=p.Title
                }).ToList();
                return result;
            }
            return new List<VenueTimeRuleSelDto>();
        }
        #endregion
        #region 查询场馆计时信息

        /// <summary>
        /// 查询场馆计时信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public VenueTimeRuleInfoDto GetVenueTimeRuleInfo(string Id)
        {
            var model = GetCacheList().Find(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0 && p.Id == Id);
            if (model != null)
            {
                VenueTimeRuleInfoDto dto = new VenueTimeRuleInfoDto();
                dto.InjectFrom(model);
                // SpecialTimeSlot holds a JSON array of SpecialTimeDto. A blank value gives an
                // empty list, so SpecialTime is never null here, while malformed JSON throws from
                // JsonConvert.
                if (!string.IsNullOrWhiteSpace(model.SpecialTimeSlot))
                {
                    dto.SpecialTime = JsonConvert.DeserializeObject<List<SpecialTimeDto>>(model.SpecialTimeSlot);
                }
                else
                {
                    dto.SpecialTime = new List<SpecialTimeDto>();
                }
                return dto;
            }
            // Returns null when the Id is not found in the current shop or the rule is
            // soft-deleted.
            return null;
        }
        #endregion

        #region 更新场馆计时信息

        /// <summary>
        /// 更新场馆计时信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveVenueTimeRuleInfo(VenueTimeRuleInputDto model)
        {
            ToResultJson json = new ToResultJson();
            //判断名称是否重复
            var IsexistTitle = IsExistTitle(model);
            // A duplicate title returns before anything is written or logged.
            if (IsexistTitle)
            {
                return new ToResultJson(0, "260301");
            }
            VenueTimeRule info = new VenueTimeRule();
            // A blank Id means create; any other Id is treated as an edit of an existing rule.
            if (string.IsNullOrWhiteSpace(model.Id))
            {//新增
                // The owner, status and creation fields are set after InjectFrom, so values copied
                // from the input cannot override them.
                info.InjectFrom(model);
                info.Id = IdWorker.Current.nextId();
                info.CompID = _WorkContext.CompID;
                info.ShopID = _WorkContext.ShopID;
                info.IsDelete = 0;
                info.CreateUid = this._WorkContext.User.UID;
                info.CreateTime = DateTime.Now.ToLongValue();
                _VenueTimeRuleRepository.Create(info);
                json.status = _UnitOfWork.Commit() ? 1 : 0;
                if (json.status != 1)
                {
                    json.code = "009902";
                    json.msg = "添加失败！";
                }
                else
                {
                    json.code = "000000";
                    json.msg = "添加成功！";
                }
                // The create log records the input DTO rather than the created entity.
                CreateLog(null, model, ActionsType.Create,I18n.T("新增场馆计时规则"), "", (byte)json.status);

            }
            else
            {//更新
                // Only a non-deleted rule of the current shop can be edited; otherwise the same
                // not-found code as in delete is returned.
                info= GetCacheList().Find(p => p.ShopID == _WorkContext.ShopID && p.Id == model.Id && p.IsDelete == 0);
                if (info==null)
                {
                    return new ToResultJson(0,"260302");
                }
                var oldData = info.DeepCopyByReflect();
                // Only the listed fields are copied, so CompID, ShopID, IsDelete and the creation
                // stamps stay as stored.
                info.Title = model.Title;
                info.StartMinutes = model.StartMinutes;
                info.MinCalculateMinutes = model.MinCalculateMinutes;
                info.Price = model.Price;
                info.Specials = model.Specials;
                info.PointWay = model.PointWay;
                info.WithPointValue = model.WithPointValue;
                info.SpecialTimeSlot = model.SpecialTimeSlot;
                info.LimitMinAmount = model.LimitMinAmount;
                info.LimitMaxAmount = model.LimitMaxAmount;
                info.LimitMinMemberAmount = model.LimitMinMemberAmount;
                info.LimitMaxMemberAmount = model.LimitMaxMemberAmount;
                info.ModifyTime = DateTime.Now.ToLongValue();
                info.ModifyUid = this._WorkContext.User.UID;
                _VenueTimeRuleRepository.Update(info);
                json.status = _UnitOfWork.Commit() ? 1 : 0;
                if (json.status != 1)
                {
                    json.code = "009902";
                    json.msg = "修改失败！";
                }
                else
                {
                    json.code = "000000";
                    json.msg = "修改成功！";
                }
                CreateLog(oldData, info, ActionsType.Edit, I18n.T("修改场馆计时规则"), "", (byte)json.status);
            }     
            // The cache is cleared whether or not the commit succeeded.
            RemoveCacheList();
            return json;
        }

        #endregion

        #region 删除场馆计时信息

        /// <summary>
        /// 删除场馆计时信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelVenueTimeRuleInfo(string Id)
        {
            ToResultJson json = new ToResultJson();
            // The lookup only matches a non-deleted rule in the current shop.
            var info = GetCacheList().Find(p => p.ShopID == _WorkContext.ShopID && p.Id == Id && p.IsDelete == 0);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "260302");
            }
            //检查和场地设置信息相绑定 ID匹配信息使用的ID
            var _list= _VenueInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.RuleID == info.Id, null, true); 
            if (_list != null && _list.Count()>0)
            {
                return new ToResultJson(0, "260303");
            }
            //删除实体信息           
            var oldData = info.DeepCopyByReflect();
            // The row stays in the table, and every read in this class hides it through its
            // IsDelete == 0 filter.
            info.IsDelete = 1;
            info.DeleteTime = DateTime.Now.ToLongValue();
            info.DeleteUid = _WorkContext.User.UID;
            _VenueTimeRuleRepository.Update(info);
            json.status = _UnitOfWork.Commit() ? 1 : 0;
            if (json.status != 1)
            {
                json.code = "009902";
                json.msg = "删除失败！";
            }
            else
            {
                json.code = "000000";
                json.msg = "删除成功！";
                // Unlike save, the cache is cleared here only after a successful commit.
                RemoveCacheList();
            }
            // The delete is logged as an Edit because the row is updated, not removed.
            CreateLog(oldData, info, ActionsType.Edit, I18n.T("删除场馆计时规则"), "", (byte)json.status);
            return json;
        }

        #endregion


        ///<summary>
        ///是否存在类目名称
        ///</summary>
        ///<param name="model"></param>
        public bool IsExistTitle(VenueTimeRuleInputDto model)
        {
            // The title match is exact and limited to non-deleted rules of the current shop. On
            // create, any rule with the same title counts as a duplicate. On edit, the rule's own
            // Id is excluded. For example, with rules A "Hour" and B "Day", editing B to "Hour"
            // returns true, while saving A with "Hour" returns false.
            var list = GetCacheList().Where(p => p.ShopID == _WorkContext.ShopID && p.IsDelete == 0);
            if (list != null && list.Count() > 0)
            {
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    if (list.Where(p => p.Title == model.Title).Count() > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    if (list.Where(p => p.Title == model.Title && p.Id != model.Id).Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region 私有方法


        /// <summary>
        /// 获取数据列表
        /// </summary>
        /// <returns></returns>
        public List<VenueTimeRule> GetCacheList()
        {
            // The cached list is keyed per company code and includes soft-deleted rules of every
            // shop, so each caller must filter by ShopID and IsDelete.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:VenueTimeRule:All", () => GetList());
        }

        /// <summary>
        ///清除缓存
        /// <summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:VenueTimeRule:All");
        }

        private List<Domain.Entities.VenueTimeRule> GetList()
        {
            // Loads every rule of the current company, deleted ones included.
            return this._VenueTimeRuleRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
