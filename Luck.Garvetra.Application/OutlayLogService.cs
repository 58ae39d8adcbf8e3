/*
 * Records expenses for the current operator, with every query scoped to the caller's company, shop
 * and user ID. GetOutlayLogPageList builds one WHERE clause from the work context and an optional
 * date range, then reuses it for three queries: a joined page of items, per-date sums, and an
 * overall sum and count. Add, Update and Delete go through the repository and _UnitOfWork.Commit,
 * write an action log, and clear the per-user cache on success. Update and Delete reject records
 * from another shop or creator. Delete only flags the row, and GetAllList hides flagged rows
 * unless asked.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Text;

namespace Luck.Garvetra.Application
{
    public class OutlayLogService : BusinessService
    {
        private readonly IOutlayLogRepository _IOutlayLogRepository;
        public OutlayLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _IOutlayLogRepository = new OutlayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        public OutlayLogPageDto GetOutlayLogPageList(SearchOutlayLogPageDto inputDto)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The clause has no leading AND because it comes straight after WHERE. It limits rows
            // to the caller's own entries that are not soft-deleted.
            stringBuilder.AppendFormat(" a.ShopId='{0}' ", _WorkContext.ShopID);
            stringBuilder.AppendFormat(" and a.CompID='{0}' ", _WorkContext.CompID);
            stringBuilder.AppendFormat(" and a.CreateUid='{0}' ", _WorkContext.UID);
            stringBuilder.Append(" and a.Isdelete=0 ");
            // STime and ETime apply only when positive, so 0 leaves that end of the range on
            // a.Date open.
            if (inputDto.STime > 0)
            {
                stringBuilder.AppendFormat(" AND a.Date>='{0}' ", inputDto.STime);
            }

            if (inputDto.ETime > 0)
            {
                stringBuilder.AppendFormat(" AND a.Date<='{0}' ", inputDto.ETime);
            }

            // Example: Page 2 with PageSize 15 gives LIMIT 15,15, and Page 0 or below starts at
            // offset 0.
            string strLimit = string.Format(" LIMIT {0},{1}  ",
                                inputDto.Page <= 0 ? 0 : (inputDto.Page - 1) * inputDto.PageSize,
                                inputDto.PageSize);
            // Both left joins read tbl_outlay_cate, once for the category and once for the parent
            // category. A log with no matching category still appears, with null names.
            string sql = string.Format(@"select SQL_CALC_FOUND_ROWS a.*,b.Name CateName,c.Name ParentCateName,b.Icon from tbl_outlay_log a 
                                        left join tbl_outlay_cate b on a.CateId=b.Id
                                        left join tbl_outlay_cate c on a.ParentCateId=c.Id
                                        where {0} order by a.Date desc {1};SELECT FOUND_ROWS() as total;", stringBuilder.ToString(), strLimit);
            var total = 0;
            var result = _GarvetraDapperHelper.Instance.GetPaged<OutlayLogPageItemDto>(sql, out total);

            List<OutlayLogTimePageDto> sql1 = new List<OutlayLogTimePageDto>();
            // Per-date totals are queried only when the page has items, otherwise TimeObj stays an
            // empty list. They cover every matching date, not only the dates on this page.
            if (result != null && result.Any())
            {
                string sql2 = string.Format(@"select Date,Sum(Money) Total from tbl_outlay_log a  
                                        where {0} group by Date order by a.Date desc ", stringBuilder.ToString());
                sql1 = _GarvetraDapperHelper.Instance.Get<OutlayLogTimePageDto>(sql2);
            }

            // The sum and count cover all matching rows regardless of paging. If Get returns null,
            // the ?. leaves TotalObj null.
            string sql3 = string.Format(@"select Sum(Money) Total,Count(Id) Quanity from tbl_outlay_log a where {0}", stringBuilder.ToString());
            var sql4 = _GarvetraDapperHelper.Instance.Get<OutlayLogPageTotalDto>(sql3)?.FirstOrDefault();

            return new OutlayLogPageDto
            {
                ItemObj = result,
                TimeObj = sql1,
                TotalObj = sql4
            };
        }

        public ToResultJson Add(OutlayLogDto model)
        {
            var ids = IdWorker.Current.nextId(false);
            // Company, shop and creator come from the work context, not the DTO. This ties each
            // record to the operator who added it, which Update and Delete check.
            OutlayLog entity = new OutlayLog()
            {
                Id = ids,
                CompID = _WorkContext.CompID,
                ShopID = _WorkContext.ShopID,
                CateId = model.CateId,
                Date = model.Date,
                Money = model.Money,
                ParentCateId = model.ParentCateId,
                Remark = model.Remark,
                MasterAccount = _WorkContext.UserName,
                CreateUid = _WorkContext.UID
            };
            entity.Create(_WorkContext.User);
            _IOutlayLogRepository.Create(entity);
            ToResultJson result = new ToResultJson();
            result.status = (_UnitOfWork.Commit()) ? 1 : 0;

            // The incoming DTO is logged, not the saved entity.
            CreateLog(model, null, ActionsType.Create, I18n.T("新增支出", "zh_CN"), "", (byte)result.status);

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

        public ToResultJson Update(OutlayLogDto param)
        {
            var data = _IOutlayLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == param.Id);
            // Find already restricts the record to the company. Only its creator in the same shop
            // may change it.
            if (data.ShopID != _WorkContext.ShopID || data.CreateUid != _WorkContext.UID)
            {
                return new ToResultJson(0, "220301", "该记录不是当前操作员添加");
            }

            data.CateId = param.CateId;
            data.Date = param.Date;
            data.Money = param.Money;
            data.ParentCateId = param.ParentCateId;
            data.Remark = param.Remark;
            // Modify time is stored as a long through ToLongValue, the same form Delete uses for
            // DeleteTime.
            data.ModifyTime = DateTime.Now.ToLongValue();
            data.ModifyUid = _WorkContext.UID;
            _IOutlayLogRepository.Update(data);
            ToResultJson result = (_UnitOfWork.Commit()) ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            CreateLog(null, data, ActionsType.Update, I18n.T("支出信息", "zh_CN"), I18n.T("修改支出", "zh_CN"), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
            }
            return result;
        }

        public ToResultJson Delete(string id)
        {
            var data = _IOutlayLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (data.ShopID != _WorkContext.ShopID || data.CreateUid != _WorkContext.UID)
            {
                return new ToResultJson(0, "220301", "该记录不是当前操作员添加");
            }
            // This is a soft delete: the row stays, flagged IsDelete=1 with the delete time and
            // user. The page query and GetAllList then leave it out.
            data.IsDelete = 1;
            data.DeleteTime = DateTime.Now.ToLongValue();
            data.DeleteUid = _WorkContext.UID;
            _IOutlayLogRepository.Update(data);
            ToResultJson result = (_UnitOfWork.Commit()) ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
            // The row is updated rather than removed, so it is logged under ActionsType.Update.
            CreateLog(null, data, ActionsType.Update, I18n.T("支出信息", "zh_CN"), I18n.T("删除支出", "zh_CN"), (byte)result.status);
            if (result.status == 1)
            {
                RemoveCacheList();
            }

            return result;
        }

        public ToResultJson GetOutlayLog(string id)
        {
            // Searches the cached non-deleted entries of this user in this shop. An unknown id
            // still returns status 1 with null data.
            var data = GetAllList().FirstOrDefault(it => it.Id == id);
            OutlayLogDto dto = null;
            if (data != null)
            {
                dto = new OutlayLogDto();
                // InjectFrom copies the properties that match by name from the entity into the
                // DTO.
                dto.InjectFrom(data);
            }
            return new ToResultJson(1, "000000", "操作成功", dto);
        }

        public List<OutlayLog> GetAllList(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        public void RemoveCacheList()
        {
            // Key must match GetCacheList; it combines company, shop and lower-cased UID, so each
            // shop and company has its own cache for the user.
            LuckCache.CacheInstance.Remove(string.Format("{0}:{1}:{2}:OutlayLog:All", _WorkContext.CompID, _WorkContext.ShopID, _WorkContext.UID.ToLower()));
        }

        private List<OutlayLog> GetCacheList()
        {
            // The key and the loader use the same company, shop and user scope, so the cache holds
            // only this operator's logs, deleted ones included.
            return LuckCache.CacheInstance.Get(string.Format("{0}:{1}:{2}:OutlayLog:All", _WorkContext.CompID, _WorkContext.ShopID, _WorkContext.UID.ToLower()), () => _IOutlayLogRepository.Get(
                p => p.CompID == _WorkContext.CompID &&
                p.ShopID == _WorkContext.ShopID &&
                p.CreateUid == _WorkContext.UID));
        }
    }
}
