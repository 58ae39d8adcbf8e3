/*
 * Manages room-region records for the current shop: listing, lookup by Id, create/rename with a
 * per-shop duplicate-name check, and soft delete. Every read goes through GetCacheList, which
 * caches the company's whole region set (all shops, deleted rows included) under a key built from
 * the lowercased company code, and callers filter by shop and IsDelete themselves. Writes go
 * through the repository and only reach storage on _UnitOfWork.Commit; after that RemoveCacheList
 * drops the cached set so the next read reloads it through GetList. Each write also records an
 * audit entry via CreateLog with before and after values.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public class RoomRegionService : ServiceBase
    {
        /// <summary>
        /// Built once in the constructor; Create and Update only stage changes, which are persisted
        /// by the next _UnitOfWork.Commit.
        /// </summary>
        private readonly Luck.Garvetra.Domain.IRoomRegionRepository _RoomRegionRepository;

        public RoomRegionService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository receives both the write context and the read context of the base
            // class's unit of work, so the Commit calls below persist what it stages.
            this._RoomRegionRepository = new RoomRegionRepository<Luck.Garvetra.Domain.GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取可用房台分类列表
        /// </summary>
        /// <returns></returns>
        public List<RoomRegionDto> GetRoomRegionList()
        {
            // The cached list spans every shop of the company and keeps soft-deleted rows, so both
            // conditions are needed to get this shop's live regions.
            var Entity = GetCacheList().Where(p => p.ShopID == this._WorkContext.ShopID && p.IsDelete == LuckConst.Number_Zero);

            if (Entity != null)
            {
                // Newest first: the region with the largest CreateTime comes first. Only Id and
                // RegionName are copied into the returned DTOs.
                return Entity.OrderByDescending(p=>p.CreateTime).Select(p => new RoomRegionDto()
                {
                    Id = p.Id,
                    RegionName = p.RegionName
                }).ToList();
            }

            return new List<RoomRegionDto>();
        }

        /// <summary>
        /// 根据ID查找信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public RoomRegionDto FindRoomRegionInfo(string Id)
        {
            // Unlike the list method, this lookup does not filter by shop; any live region of the
            // company with this Id matches. A deleted or unknown Id gives null.
            var RoomRegionInfo = GetCacheList().Find(p=>p.Id==Id && p.IsDelete == LuckConst.Number_Zero);

            RoomRegionDto result = null;

            if (RoomRegionInfo != null)
            {
                result = new RoomRegionDto();
                // InjectFrom copies every property whose name and type match from the entity onto
                // the DTO.
                result.InjectFrom(RoomRegionInfo);
            }
            return result;
        }

        /// <summary>
        /// 保存房台分类信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveRoomRegionInfo(RoomRegionDto model)
        {
            ToResultJson result = new ToResultJson();

            // Runs before the create/update split, so both paths reject a name already used by
            // another live region in the same shop.
            if (IsExistRegionName(model))
            {
                return new ToResultJson((int)ResultJsonStatus.Error, "260101");
            }

            RoomRegion RoomRegionInfo = new RoomRegion();

            // A blank or whitespace Id means create; any other value means update the existing
            // region with that Id.
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                // Copies matching DTO fields first, then overwrites the keys, ownership and audit
                // fields so client-supplied values for them are not kept.
                RoomRegionInfo.InjectFrom(model);
                RoomRegionInfo.Id = IdWorker.Current.nextId();
                RoomRegionInfo.CompID = this._WorkContext.CompID;
                RoomRegionInfo.ShopID = this._WorkContext.ShopID;
                RoomRegionInfo.IsDelete = LuckConst.Number_Zero;
                RoomRegionInfo.CreateUid = _WorkContext.User.UID;
                RoomRegionInfo.CreateTime = DateTime.Now.ToLongValue();

                this._RoomRegionRepository.Create(RoomRegionInfo);
                // Commit's boolean becomes the status; the cache is cleared after either branch
                // whether or not the commit succeeded.
                result.status = this._UnitOfWork.Commit() ? (int)ResultJsonStatus.Success : (int)ResultJsonStatus.Error;

                if (result.status != (int)ResultJsonStatus.Success)
                {
                    result.code = "009902";
                    result.msg = "添加失败！";
                }
                else
                {
                    result.code = "000000";
                    result.msg = "添加成功！";
                }
                //日志记录
                CreateLog(null, model, ActionsType.Add, I18n.T("添加场馆区域"), "", (byte)result.status);
            }
            else
            {
                // The object found here comes from the cached list and is edited in place before
                // Update.
                RoomRegionInfo = GetCacheList().Find(p => p.Id == model.Id && p.IsDelete == LuckConst.Number_Zero);
                if (RoomRegionInfo == null)
                {
                    return new ToResultJson((int)ResultJsonStatus.Error, "260102");
                }

                // Snapshot taken before the edits so the audit log can show the old values next to
                // the changed ones.
                RoomRegion OldInfo = RoomRegionInfo.DeepCopyByReflect();

                // Only the name and the modify fields change; other DTO fields are ignored on
                // update.
                RoomRegionInfo.RegionName = model.RegionName;
                RoomRegionInfo.ModifyTime = DateTime.Now.ToLongValue();
                RoomRegionInfo.ModifyUid = this._WorkContext.User.UID;

                this._RoomRegionRepository.Update(RoomRegionInfo);
                result.status = this._UnitOfWork.Commit() ? (int)ResultJsonStatus.Success : (int)ResultJsonStatus.Error;

                if (result.status != (int)ResultJsonStatus.Success)
                {
                    result.code = "009902";
                    result.msg = "修改失败！";
                }
                else
                {
                    result.code = "000000";
                    result.msg = "修改成功！";
                }
                //日志记录
                CreateLog(OldInfo, RoomRegionInfo, ActionsType.Update, I18n.T("修改房台分类"), "", (byte)result.status);
            }

            //缓存处理
            this.RemoveCacheList();

            return result;
        }

        /// <summary>
        /// 删除房台分类
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelRoomRegionInfo(string Id)
        {
            ToResultJson result = new ToResultJson();

            // An Id that is missing, already deleted, or found with a blank Id gives error code
            // 009905.
            var info = GetCacheList().Find(p => p.Id == Id  && p.IsDelete == LuckConst.Number_Zero);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson((int)ResultJsonStatus.Error, "009905", "房台分类信息不存在");
            }

            //只要房台分类已经使用，则不允许删除
            var _RoomInfoService = new RoomInfoService(this._WorkContext);
            // Deletion is blocked while any live room in the company's room cache points at this
            // region through RegionID.
            var RoomInfoData = _RoomInfoService.GetCacheList().Where(p=>p.IsDelete == LuckConst.Number_Zero && p.RegionID == info.Id);
            if (RoomInfoData!=null && RoomInfoData.Any())
            {
                return new ToResultJson((int)ResultJsonStatus.Error, "009901", "房台分类存在房台,不可删除");
            }

            RoomRegion OldInfo = info.DeepCopyByReflect();

            // Soft delete: the row stays and IsDelete is set to 1, so every reader that filters on
            // IsDelete == 0 stops seeing it.
            info.IsDelete = LuckConst.Number_One;
            info.DeleteTime = DateTime.Now.ToLongValue();
            info.DeleteUid = this._WorkContext.User.UID;

            this._RoomRegionRepository.Update(info);
            result.status = this._UnitOfWork.Commit() ? (int)ResultJsonStatus.Success : (int)ResultJsonStatus.Error;

            if (result.status != (int)ResultJsonStatus.Success)
            {
                result.code = "009902";
                result.msg = "删除失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "删除成功！";
                // Here the cache is cleared only after a successful commit, unlike the save
                // method, which always clears it.
                this.RemoveCacheList();
            }

            //日志记录
            CreateLog(OldInfo, info, ActionsType.Update, I18n.T("删除房台分类"), "", (byte)result.status);

            return result;
        }

        /// <summary>
        /// 获取当前上下文企业全部缓存数据
        /// </summary>
        /// <returns></returns>
        public List<RoomRegion> GetCacheList()
        {
            // On a cache miss the factory GetList loads the rows; the key depends only on the
            // company code, so all shops of one company share one entry.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:RoomRegion:All", () => GetList());
        }

        /// <summary>
        /// 移除当前上下文企业全部缓存数据
        /// </summary>
        public void RemoveCacheList()
        {
            // Uses the same key as GetCacheList; the next read after this reloads the data from
            // the repository.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:RoomRegion:All");
        }

        /// <summary>
        /// 检查名称重复
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        bool IsExistRegionName(RoomRegionDto model)
        {
            #region 同一门店下不允许添加相同名称房台分组

            // Only live regions of the current shop count, so the same name may exist in another
            // shop or on a deleted region.
            var RoomRegionList = GetCacheList().Where(p => p.ShopID ==this._WorkContext.ShopID && p.IsDelete == LuckConst.Number_Zero);

            if (RoomRegionList != null && RoomRegionList.Count() > 0)
            {
                // For a new region, any equal name is a clash; when editing, the region's own row
                // is excluded. Example: region A named "VIP" saved again as "VIP" passes, while
                // region B renamed to "VIP" is rejected. The comparison is exact and
                // case-sensitive.
                if (string.IsNullOrWhiteSpace(model.Id))
                {
                    //根据名称查询已存在集合中是否存在
                    if (RoomRegionList.Where(p => p.RegionName == model.RegionName).Count() > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    //根据名称查询已存在集合中是否存在
                    if (RoomRegionList.Where(p => p.RegionName == model.RegionName && p.Id != model.Id).Count() > 0)
                    {
                        return true;
                    }
                }
            }
            #endregion
            return false;
        }
        List<RoomRegion> GetList()
        {
            // Loads every region of the company regardless of shop or deletion state; this is the
            // raw set that fills the cache.
            return this._RoomRegionRepository.Get(p => p.CompID == this._WorkContext.CompID, null);
        }
    }
}
