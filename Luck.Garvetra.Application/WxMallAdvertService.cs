/*
 * Manages a company's mall adverts: it pages them from a per-company cached list, checks for
 * duplicate image names, creates or edits one advert, and deletes one. Every repository query here
 * filters on the work context's CompID, so a call only reads or changes adverts of the current
 * company. Saves and deletes commit through the unit of work and report the outcome in status (1
 * on commit success, 0 otherwise) with a message. Both paths then clear the company's cached list
 * so the next read rebuilds it from the repository.
 */
using System;
using System.Collections.Generic;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using System.Linq.Expressions;
using System.Data;
using Dapper;
using System.Linq;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微商城广告管理
    /// </summary>
    public class WxMallAdvertService : ServiceBase
    {
        private readonly IWxMallAdvertRepository _wx_mall_advertRepository;
        public WxMallAdvertService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The repository shares the unit of work's write and read contexts, and each method
            // below calls _UnitOfWork.Commit() after a Create, Update or Delete.
            _wx_mall_advertRepository = new WxMallAdvertRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取微商城广告广告分类
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxMallAdvertDto> GetWxMallAdvertPage(int page, int rows, out int total)
        {
            // GetCacheList clears the entry before reading it, so this list is freshly loaded for
            // the company rather than left over from an earlier call.
            var query = GetCacheList();

            total = query.Count();
            // Adverts with the highest Sort come first; page 3 with rows 10 skips 20 items and
            // takes the next 10.
            return query.OrderByDescending(p => p.Sort).Skip((page - 1) * rows).Take(rows).Select(p => new WxMallAdvertDto()
            {
                Id = p.Id,
                ImgName = p.ImgName,
                ImgUrl = p.ImgUrl,
                Sort = p.Sort,
                Remark = p.Remark
            }).ToList();
        }

        /// <summary>
        /// 是否存在相同广告
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool IsExistImgName(WxMallAdvertDto model)
        {
            bool isExist = false;
            
            // An empty Id means the advert is new, so any advert of the company with this image
            // name counts as a duplicate.
            if (string.IsNullOrEmpty(model.Id))
            {
                if (_wx_mall_advertRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ImgName == model.ImgName))
                {
                    isExist = true;
                }
            }
            else
            {
                // When editing, the advert's own row is excluded, so saving an advert under its
                // current name is not reported as a duplicate.
                if (_wx_mall_advertRepository.Contains(p => p.CompID == _WorkContext.CompID && p.ImgName == model.ImgName && p.Id != model.Id))
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        /// <summary>
        /// 保存微广告详情
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveWxMallAdvertInfo(WxMallAdvertDto model)
        {
            var toResultJson = new ToResultJson();
            // The name check runs before both the create and edit branches.
            if (IsExistImgName(model))
            {
                toResultJson.status = 0;
                toResultJson.msg = "系统已存在相同广告名称";
                toResultJson.code = "151702";
                return toResultJson;
            }
            
            var entity = new WxMallAdvert();
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                entity.InjectFrom(model);
                // Id and CompID are set after InjectFrom, so they replace whatever the DTO copied
                // in.
                entity.Id = IdWorker.Current.nextId();
                entity.CompID = _WorkContext.CompID;
                _wx_mall_advertRepository.Create(entity);
                toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResultJson.status != 1)
                {
                    toResultJson.msg = "添加失败！";
                }
                else
                {
                    toResultJson.msg =  "添加成功！";
                }
                // The log gets no old value and the incoming model as the new value, with the
                // commit status as its result byte.
                CreateLog(null, model, ActionsType.ADD, I18n.T("添加微广告"), "", (byte)toResultJson.status);
            }
            else
            {
                // The lookup also matches CompID, so an Id belonging to another company yields
                // null and the 151703 result.
                entity = _wx_mall_advertRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id);
                if (entity == null)
                {
                    return new ToResultJson(0, "151703", "该广告信息不存在");
                }

                // The copy is taken before any field changes so the edit log can record the
                // previous values.
                var oldEntity = entity.DeepCopyByReflect();
                // Only these four fields are taken from the model; Id and CompID stay as stored.
                entity.ImgName = model.ImgName;
                entity.ImgUrl = model.ImgUrl;
                entity.Sort = model.Sort;
                entity.Remark = model.Remark;

                _wx_mall_advertRepository.Update(entity);
                toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResultJson.status != 1)
                {
                    toResultJson.msg = "修改失败！";
                }
                else
                {
                    toResultJson.msg = "修改成功！";
                }
                CreateLog(oldEntity, entity, ActionsType.EDIT, I18n.T("修改微广告信息"), "", (byte)toResultJson.status);
            }
            // Runs after either branch whatever the commit status was; the early returns above
            // leave the cache untouched.
            RemoveCacheList();
            return toResultJson;
        }

        /// <summary>
        /// 删除微广告详情
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelWxMallAdvertInfo(string Id)
        {
            var toResultJson = new ToResultJson();
            var entity = _wx_mall_advertRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            // A found entity with an empty Id is treated the same as no entity.
            if (entity == null || string.IsNullOrEmpty(entity.Id))
            {
                toResultJson.status = 0;
                toResultJson.msg = "该广告信息不存在";
                toResultJson.code = "151703";
                return toResultJson;
            }

            _wx_mall_advertRepository.Delete(entity);
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResultJson.status != 1)
            {
                toResultJson.msg = "删除微广告失败";
            }
            else
            {
                toResultJson.msg = string.Format("删除({0})微广告成功", entity.ImgName);
            }
            RemoveCacheList();
            return toResultJson;
        }

        /// <summary>
        /// 获取微商城广告广告
        /// </summary>
        /// <returns></returns>
        public List<WxMallAdvert> GetCacheList()
        {
            RemoveCacheList();
            // A CompCode of "ABC" gives the key "abc:WxMallAdvert:All", the same key
            // RemoveCacheList builds.
            var cacheKey = string.Format("{0}:WxMallAdvert:All", _WorkContext.CompCode.ToLower());
            return LuckCache.CacheInstance.Get(cacheKey, () => GetList());
        }

        public void RemoveCacheList()
        {
            var cacheKey = string.Format("{0}:WxMallAdvert:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        private List<WxMallAdvert> GetList()
        {
            return _wx_mall_advertRepository.Get(p=>p.CompID == _WorkContext.CompID);
        }
    }
}
