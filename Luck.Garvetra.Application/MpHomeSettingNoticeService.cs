/*
 * Manages which notices a company shows on its home page, held as rows in mp_home_setting_notice
 * that point at mp_notice. Listing runs raw SQL through a paged Dapper repository on the read
 * connection. Create and Delete write through the entity repository and unit of work, then clear
 * the company's cached list. GetAll reads that list from a cache keyed by lower-case company code
 * and reloads it from the repository on a miss.
 */
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 首页公告
    /// </summary>
    public class MpHomeSettingNoticeService : ServiceBase
    {
        private readonly IMpHomeSettingNoticeRepository _MpHomeSettingNoticeRepository;
        GarvetraDapperHelper _GarvetraDapperHelper;
        GarvetraDapperHelper _GarvetraWriteDapperHelper;
        public MpHomeSettingNoticeService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MpHomeSettingNoticeRepository = new MpHomeSettingNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraWriteDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }


        #region Method

        public List<MpHomeSettingNoticeDto> GetNoticeListByPage(int page, int rows, out int total, string key)
        {
            StringBuilder sb = new StringBuilder();
            // The LEFT JOIN returns every undeleted notice of the company, and h.Id is null for
            // notices not yet selected.
            sb.Append(@"SELECT h.Id,n.Title,n.Id NoticeID FROM mp_notice n LEFT JOIN mp_home_setting_notice h ON n.Id = h.NoticeID WHERE 1=1 ");
            sb.Append(" AND n.IsDelete=0");
            sb.Append(" AND n.CompID=@CompID");
            if (!string.IsNullOrWhiteSpace(key))
            {
                // A non-blank key keeps only notices already selected; its text is not otherwise
                // used.
                sb.Append(" AND h.Id IS NOT NULL");
            }
            // MySQL sorts NULL below any value, so in DESC order the selected notices come first.
            sb.Append(" ORDER BY h.Id DESC");
            // Pages 0 and 1 both start at offset 0; page 3 with 10 rows gives LIMIT 20,10.
            string SqlPageAndInit = $@" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            // The second statement returns the row count the inner query would have without LIMIT,
            // which is used for total.
            string countSql = $@"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({sb.ToString()}) tbl {SqlPageAndInit} ; SELECT FOUND_ROWS() as total;";
            total = 0;
            MySqlDapperRepository curdRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return curdRepository.GetPaged<MpHomeSettingNoticeDto>(countSql, out total, new { CompID = _WorkContext.CompID });
        }

        public ToResultJson Create( string NoticeID)
        {
            // Selections whose notice is soft-deleted are removed first, so they do not count
            // toward the limit of three.
            string SqlStr = $@"DELETE FROM mp_home_setting_notice WHERE CompID={_WorkContext.CompID} AND NoticeID IN (SELECT Id FROM mp_notice WHERE IsDelete=1 AND CompID={_WorkContext.CompID})";
            //删除数据库中的值
            _GarvetraWriteDapperHelper.Instance.Delete(SqlStr);
            // The cache still holds the purged rows, so it is cleared before GetAll reloads the
            // list.
            RemoveCacheList();

            // With 2 selections, 2+1 passes; with 3, 3+1 > 3 is rejected, so at most three are
            // kept.
            if (GetAll().Count + 1 > 3)
            {
                return new ToResultJson(0, "009902", "最多可设置3条");
            }
            if (GetAll().Any(m => m.NoticeID == NoticeID))
            {
                return new ToResultJson(0, "009902", "已存在此规则");
            }

            ToResultJson _ToResultJson = new ToResultJson();
            MpHomeSettingNotice _MpHomeSettingNotice = new MpHomeSettingNotice();
            _MpHomeSettingNotice.Id = IdWorker.Current.nextId();
            _MpHomeSettingNotice.NoticeID = NoticeID;
            _MpHomeSettingNotice.CompID = _WorkContext.CompID;

            _MpHomeSettingNoticeRepository.Create(_MpHomeSettingNotice);
            _ToResultJson.status = _UnitOfWork.Commit() == true ? 1 : 0;
            // The log is written whether or not the commit succeeded, with the status cast to a
            // byte.
            CreateLog(null, _MpHomeSettingNotice, ActionsType.Add, I18n.T("首页公告", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                // The cache is cleared only after a successful commit, so the next GetAll sees the
                // new row.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除首页公告
        /// </summary>
        /// <param name="id">首页公告Id</param>
        public ToResultJson Delete(string id)
        {
            ToResultJson _ToResultJson = new ToResultJson();
            // The lookup searches the cached list for the current company, so an id from another
            // company returns 250001.
            var mpHomeSettingNotice = this.GetAll().FirstOrDefault(p => p.Id == id);
            if (mpHomeSettingNotice == null)
            {
                return new ToResultJson(0, "250001");
            }
            _MpHomeSettingNoticeRepository.Delete(mpHomeSettingNotice);
            _ToResultJson.status = _UnitOfWork.Commit() == true ? 1 : 0;
            CreateLog(null, mpHomeSettingNotice, ActionsType.Delete, I18n.T("首页公告", "zh_CN"), "", (byte)_ToResultJson.status);
            if (_ToResultJson.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion

        #region Function

        public List<MpHomeSettingNotice> GetAll()
        {
            return GetCacheList();
        }
        public void RemoveCacheList()
        {
            // This key must match the one in GetCacheList, or the removal would leave stale data.
            LuckCache.CacheInstance.Remove($@"{_WorkContext.CompCode.ToLower()}:MpHomeSettingNotice:All");
        }
        List<MpHomeSettingNotice> GetCacheList()
        {
            // On a miss, the cache calls GetList, which queries the write-side repository for all
            // rows of the company.
            return LuckCache.CacheInstance.Get(
                    $@"{_WorkContext.CompCode.ToLower()}:MpHomeSettingNotice:All",
                    () => GetList()
                    );
        }
        List<MpHomeSettingNotice> GetList()
        {
            return _MpHomeSettingNoticeRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
        #endregion
    }
}
