/*
 * Keeps one sign-in rule per company. Save creates or updates that rule through the repository and
 * unit of work, and all reads go through a cached list for the company. The cache key is built
 * from the lower-cased company code, and GetCacheList passes GetList as its loader. Save clears
 * the key after a successful commit, so the next read reloads from the repository.
 */
using System;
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
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public class MpSignRuleService : ServiceBase
    {
        private readonly IMpSignRuleRepository _MpSignRuleRepository;

        public MpSignRuleService(ChainWorkContext _WorkContext)
           : base(_WorkContext)
        {
            _MpSignRuleRepository = new MpSignRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        public ToResultJson Save(MpSignRuleDto inputDto)
        {
            ToResultJson _JsonResult = new ToResultJson();

            // GetById takes no id, so whether the company already has a rule decides between
            // insert and update.
            var MpSignRule = GetById();
            if (MpSignRule == null)
            {
                MpSignRule = new MpSignRule();
                MpSignRule.InjectFrom(inputDto);
                // The id and company are set after InjectFrom, so values copied from the DTO
                // cannot override them.
                MpSignRule.Id = IdWorker.Current.nextId();
                MpSignRule.CompID = _WorkContext.CompID;
                _MpSignRuleRepository.Create(MpSignRule);
            }
            else
            {
                MpSignRule.InjectFrom(inputDto);
                // CompID is reapplied after InjectFrom so an edit cannot move the rule to another
                // company.
                MpSignRule.CompID = _WorkContext.CompID;
                MpSignRule.ModifyUid = _WorkContext.UID;
                MpSignRule.ModifyTime = DateTime.Now.ToLongValue();
                _MpSignRuleRepository.Update(MpSignRule);
            }

            // status is 1 when the commit succeeds and 0 otherwise, and the log below is written
            // in both cases with that value.
            _JsonResult.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(null, MpSignRule, ActionsType.Add, I18n.T("签到设置"), "", (byte)_JsonResult.status);

            if (_JsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000"); //操作成功！
            }

            return new ToResultJson(0, "009902"); //保存失败！
        }

        public MpSignRule GetById()
        {

            // SingleOrDefault yields null when the company has no rule and throws if the cached
            // list holds more than one.
            return GetCacheList().SingleOrDefault(m => m.CompID == _WorkContext.CompID);
        }

        public List<MpSignRule> GetAll()
        {
            return GetCacheList();
        }


        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove(string.Format("{0}:MpSignRule:All", _WorkContext.CompCode.ToLower()));
        }

        private List<MpSignRule> GetCacheList()
        {
            return LuckCache.CacheInstance.Get(string.Format("{0}:MpSignRule:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }

        private List<MpSignRule> GetList()
        {
            return _MpSignRuleRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
    }
}
