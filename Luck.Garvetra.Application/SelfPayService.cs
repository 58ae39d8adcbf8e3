/*
 * Handles create, update, delete and paged listing of a company's self-pay (自助买单) records, backed
 * by a per-company cached list. Create and Update first check that every linked oil gun exists and
 * is not soft-deleted. Each write commits the unit of work, logs the change with the commit
 * status, and clears the company's cache key only on success, so the next read reloads it. All
 * reads, including GetByID and the paged list, go through GetAll, which serves the cached list of
 * the current company's records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using Omu.ValueInjecter.Injections;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 自助买单
    /// </summary>
    public class SelfPayService : ServiceBase
    {
        private GarvetraDapperHelper _GarvetraDapperHelper;
         #region 依赖注入
        protected readonly ISelfPayRepository _SelfPayRepository;
        /// <summary>
        /// 用户仓储
        /// </summary>
        protected readonly IMasterRepository _MasterRepository;
        

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelfPayService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new Domain.GarvetraDapperHelper(type: Luck.Common.Core.DatabaseType.MySql, connectString: _WorkContext.ReadConnectString);
            _SelfPayRepository = new SelfPayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MasterRepository = new Domain.Repository.MasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion

        /// <summary>
        /// 创建SelfPay
        /// </summary>
        public ToResultJson Create(SelfPayInputDto inputDto)
        {
            var result = new ToResultJson();
            // Only an IsRelationOilGun value of 1 triggers the oil-gun check; any other value
            // skips it.
            if (inputDto.IsRelationOilGun == 1)
            {
                //校验关联油枪
                if (string.IsNullOrWhiteSpace(inputDto.RelationOilGunIDs))
                {
                    return new ToResultJson(0,"009901","关联指定油枪不能为空");
                }
                else
                {
                   // All oil guns are loaded once and each comma-separated ID is matched against
                   // them. The first ID that is missing or has IsDelete 1 ends the call with
                   // 009905, before anything is written.
                   var allOilsGun=new OilsGunService(_WorkContext).GetAll(true);
                    var list = inputDto.RelationOilGunIDs.Split(',').ToList();
                    foreach (var item in list)
                    {
                        var og = allOilsGun.FirstOrDefault(p => p.Id == item);
                        if (og == null || og.IsDelete == 1)
                        {
                            // The message shows the raw ID when no gun matches and the gun's
                            // OilsGunNumber when it exists but is deleted. For example, "g1,g2"
                            // with g2 unknown yields "g2已被删除".
                            return new ToResultJson(0, "009905", string.Format("{0}已被删除", og == null ? item : og.OilsGunNumber));
                        }
                    }
                }
            }

            var selfPay = new SelfPay();
            selfPay.InjectFrom(inputDto);
            // A fresh Id always comes from IdWorker, so any Id copied over from the DTO by
            // InjectFrom is replaced.
            selfPay.Id = Core.IdWorker.Current.nextId(false);
            selfPay.Create(_WorkContext.User);
            _SelfPayRepository.Create(selfPay);
            // The commit outcome is stored as status 1 or 0. It is logged as a byte and also
            // decides the response code.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded; a create has no previous
            // model, so null is passed.
            CreateLog(null, selfPay, ActionsType.Create, Core.I18n.T("自助买单", "zh_CN"), "新增自助买单", (byte)result.status);
            if (result.status == 1)
            {
                // Clearing the cache only after a successful commit makes the next GetAll reload
                // the list with the new record.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 修改SelfPay
        /// </summary>
        public ToResultJson Update(SelfPayInputDto inputDto)
        {
            var result = new ToResultJson();
            // This is the same oil-gun check as in Create, run before the record lookup. An
            // invalid gun list is therefore reported ahead of an unknown Id (140001).
            if (inputDto.IsRelationOilGun == 1)
            {
                //校验关联油枪
                if (string.IsNullOrWhiteSpace(inputDto.RelationOilGunIDs))
                {
                    return new ToResultJson(0, "009901", "关联指定油枪不能为空");
                }
                else
                {
                    var allOilsGun = new OilsGunService(_WorkContext).GetAll(true);
                    var list = inputDto.RelationOilGunIDs.Split(',').ToList();
                    foreach (var item in list)
                    {
                        var og = allOilsGun.FirstOrDefault(p => p.Id == item);
                        if (og == null || og.IsDelete == 1)
                        {
                            return new ToResultJson(0, "009905", string.Format("{0}已被删除", og == null ? item : og.OilsGunNumber));
                        }
                    }
                }
            }
            var selfPay = GetByID(inputDto.Id);
            if (selfPay == null) { return new ToResultJson(0, "140001"); }
            // The snapshot is taken before InjectFrom overwrites the entity, so the log can record
            // both the old and new values.
            var oldModel = selfPay.DeepCopyByReflect();
            // InjectFrom copies same-named properties from the DTO onto the loaded entity.
            selfPay.InjectFrom(inputDto);
            selfPay.Modify(_WorkContext.User);
            _SelfPayRepository.Update(selfPay);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, selfPay, ActionsType.Update, Core.I18n.T("自助买单", "zh_CN"), "修改自助买单", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 删除SelfPay
        /// </summary>
        public ToResultJson Delete(string id)
        {
            var result = new ToResultJson();
            SelfPay selfPay = GetByID(id);
            if (selfPay == null) { return new ToResultJson(0, "140001"); }
            // The delete is logged with the deleted entity as the new model and an empty
            // description.
            _SelfPayRepository.Delete(selfPay);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog( null,selfPay, ActionsType.Delete,Core.I18n.T("自助买单", "zh_CN"),"", (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 获取自助买单列表
        /// </summary>
        public List<SelfPayOutputDto> GetByPaged(int page, int rows, out int total)
        {
            var uid = new List<string>();
            // Outside the master shop, only users of the current shop are in scope. In the master
            // shop, every non-deleted user of the company is.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                uid = _MasterRepository.Get(x => x.CompID == _WorkContext.CompID && x.IsDelete == 0 && x.ShopID == _WorkContext.ShopID).Select(x => x.Id).ToList();
            }
            else
            {
                uid = _MasterRepository.Get(x => x.CompID == _WorkContext.CompID && x.IsDelete == 0).Select(x => x.Id).ToList();
            }
            // Only records whose UserID belongs to an in-scope user are kept, newest CreateTime
            // first.
            var entities = GetAll().Where(x => uid.Contains(x.UserID)).OrderByDescending(m => m.CreateTime);
            var userList = _MasterRepository.Get(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0);
            // The total is counted over the whole filtered set, before paging.
            total = entities.Count();
            // The page number is 1-based: page 3 with rows 10 skips 20 records and takes the next
            // 10.
            var selfPayList = entities.Skip((page - 1) * rows)
                .Take(rows)
                .ToList().Select(m => new SelfPayOutputDto
                {
                    Id = m.Id,
                    UserID = m.UserID,
                    QRCodeType = m.QRCodeType,
                    IsOpenTicket = m.IsOpenTicket,
                    IsOwnEqu = m.IsOwnEqu,
                    OtherUserID = m.OtherUserID,
                    UserName = userList.Single(x => x.Id == m.UserID).UserName
                }).ToList();
            foreach (var item in selfPayList)
            {
                // OtherUserName is filled only when OtherUserID is set and matches a non-deleted
                // user of the company; otherwise it stays unset.
                if (!string.IsNullOrEmpty(item.OtherUserID))
                {
                    var user = userList.FirstOrDefault(x => x.Id == item.OtherUserID);
                    if (user != null && !string.IsNullOrEmpty(user.Id))
                    {
                        item.OtherUserName = user.UserName;
                    }
                }
            }
            return selfPayList;

        }
        /// <summary>
        /// 获取自助买单
        /// </summary>
        public SelfPay GetByID(string id)
        {
            return GetAll().FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// 获取自助买单
        /// </summary>
        public List<SelfPay> GetAll()
        {
            return GetCacheList();
        }
        #region --缓存

        /// <summary>
        /// 重置缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The key is built from the lowercased company code, e.g. CompCode "AB1" gives
            // "ab1:SelfPay:All". GetCacheList uses the same key.
            string key = string.Format("{0}:SelfPay:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(key);
        }
        /// <summary>
        /// 获取缓存
        /// </summary>
        List<SelfPay> GetCacheList()
        {
            string key = string.Format("{0}:SelfPay:All", _WorkContext.CompCode.ToLower());
            // GetList is passed as the loader for this key, so the repository query is tied to the
            // same company-scoped key.
            return LuckCache.CacheInstance.Get(key, () =>
             {
                 return GetList();
             });
        }
        /// <summary>
        /// 数据获取
        /// </summary>
        List<SelfPay> GetList()
        {
            // This loads every self-pay record of the current company, with no shop filter.
            return _SelfPayRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
