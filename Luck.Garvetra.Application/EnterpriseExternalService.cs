/*
 * Manages external contact records for the current company: it adds a contact unless one with the
 * same qy_userid already exists, serves lists from a per-company cache, and pages contacts with a
 * raw SQL query. Add commits through the unit of work, writes an action log, and clears the cache
 * after a successful commit so the next GetAllList reloads from the repository. RemoveCacheList
 * and GetCacheList must build the same key from the lower-cased company code.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    public class EnterpriseExternalService : BusinessService
    {
        /// <summary>
        /// Built over the unit of work's write and read contexts, so a Create here is saved only by
        /// _UnitOfWork.Commit.
        /// </summary>
        private readonly IEnterpriseExternalRepository _IEnterpriseExternalRepository;
        public EnterpriseExternalService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _IEnterpriseExternalRepository = new EnterpriseExternalRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }


        public ToResultJson Add(EnterpriseExternal model)
        {
            // A duplicate qy_userid within the company returns the same success result as a real
            // insert, but nothing is saved or logged.
            var data1 = _IEnterpriseExternalRepository.Find(p => p.CompID == _WorkContext.CompID && p.qy_userid == model.qy_userid);
            if (data1 != null)
            {
                return new ToResultJson(1, "000000");
            }
            model.Id = IdWorker.Current.nextId(false);
            model.ShopID = _WorkContext.ShopID;
            model.CreateUid = _WorkContext.UID;
            model.Create(_WorkContext.User);
            _IEnterpriseExternalRepository.Create(model);
            ToResultJson result = new ToResultJson();
            // status is 1 only when the commit succeeds, and the log below records it as a byte
            // before the branch.
            result.status = (_UnitOfWork.Commit()) ? 1 : 0;

            CreateLog(model, null, ActionsType.Create, I18n.T("新增外部联系人", "zh_CN"), "", (byte)result.status);

            if (result.status == 1)
            {
                // The cache is cleared only after a successful commit, so a failed save leaves the
                // cached list as it was.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        public List<EnterpriseExternal> GetAllList(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            // The cached list also holds deleted rows, so this filter runs on every call.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        public List<EnterpriseExternalDto> GetEnterpriseExternalList(EnterpriseExternalSearchDto inputDto, out int total)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(inputDto.key))
            {
                stringBuilder.Append(" AND a.name LIKE @key ");
            }
            if (!string.IsNullOrWhiteSpace(inputDto.shopid))
            {
                stringBuilder.Append(" AND a.ShopID=@shopid ");
            }
            if (!string.IsNullOrWhiteSpace(inputDto.masterid))
            {
                stringBuilder.Append(" AND a.MasterId=@masterid ");
            }
            stringBuilder.AppendFormat(" AND a.CompID='{0}' ", _WorkContext.CompID);
            // Offset example: page 3 with rows 20 gives LIMIT 40,20, and page 0 or below starts at
            // offset 0.
            stringBuilder.AppendFormat(" ORDER BY a.CreateTime desc  LIMIT {0},{1}", inputDto.page < 1 ? 0 : (inputDto.page - 1) * inputDto.rows, inputDto.rows);
            // SQL_CALC_FOUND_ROWS with the second SELECT FOUND_ROWS() returns the number of
            // matches ignoring LIMIT, which GetPaged places in total.
            string sql = string.Format(@"select SQL_CALC_FOUND_ROWS a.name Name,a.gender Gender,a.avatar Avatar,a.type Type,(select ShopName from tbl_shop c where c.Id=a.ShopID) ShopName,
                                        (select UserAccount from tbl_user c where c.Id=a.MasterId) MasterAccount,a.CreateTime,a.external_userid ExternalUserid
                                        from tbl_enterprise_external a 
                                        WHERE 1=1 {0};SELECT FOUND_ROWS() as total;", stringBuilder.ToString());
            // The key is wrapped in % so that LIKE matches the text anywhere in the name.
            var parameters = new
            {
                key = "%" + inputDto.key + "%",
                shopid = inputDto.shopid,
                masterid = inputDto.masterid
            };
            total = 0;
            return _GarvetraDapperHelper.Instance.GetPaged<EnterpriseExternalDto>(sql, out total, parameters);
        }

        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove(string.Format("{0}:EnterpriseExternal:All", _WorkContext.CompCode.ToLower()));
        }

        private List<EnterpriseExternal> GetCacheList()
        {
            // Returns the cached list, or runs the loader, which fetches every record for the
            // company, including deleted ones.
            return LuckCache.CacheInstance.Get(string.Format("{0}:EnterpriseExternal:All", _WorkContext.CompCode.ToLower()), () => _IEnterpriseExternalRepository.Get(
                p => p.CompID == _WorkContext.CompID));
        }
    }
}
