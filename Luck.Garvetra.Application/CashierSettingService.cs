/*
 * Manages the cashier-side settings of the current company and its custom cashier navigation menu.
 * The settings are one row per company, read straight from the repository. Update saves them as an
 * insert when no row exists and as an update otherwise, and each path is followed by a commit, an
 * operation log and, on success, removal of the company's cache entry. The menu is read with a SQL
 * query over the read connection and saved by replacing all of the company's menu rows through the
 * write connection. Results use status 1 with 000000 on success and status 0 with 009902 on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;

using Omu.ValueInjecter;


using Luck.Server.Domain;


namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 收银端设置
    /// </summary>
    public class CashierSettingService : ServiceBase
    {
        private readonly ICashierSettingRepository _CashierSettingRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;


        //welrelixManage 读库
        private ServerDapperHelper _ServerDapperHelper;
        //多数据库分离 写
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;

        public CashierSettingService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // There are three helpers: one on a fixed read connection string, one on the company's
            // write connection used for saving the menu, and one on its read connection used for
            // menu queries.
            this._ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);

            this._GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            this._CashierSettingRepository = new CashierSettingRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        #region 更新
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(CashierSettingInputDto inputDto)
        {
            var result = new ToResultJson();
            // A null here means the company has no settings row yet, so the first Update creates
            // it.
            var entity = GetByID();
            if (entity == null)
            {
                // Id and CompID are set in the initializer, and the input's matching fields are
                // copied over afterwards.
                entity = new CashierSetting
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = this._WorkContext.CompID,
                };
                entity.InjectFrom(inputDto);
                entity.Create(this._WorkContext.User);
                _CashierSettingRepository.Create(entity);
                result.status = this._UnitOfWork.Commit() ? 1 : 0;

                //添加操作日志
                CreateLog(null, entity, ActionsType.Add, I18n.T("收银端-参数配置"), "", (byte)result.status);
            }
            else
            {
                // The copy is taken before injection so the log records the previous values.
                var oldEntity = entity.DeepCopyByReflect();

                entity.InjectFrom(inputDto);
                entity.Modify(this._WorkContext.User);

                _CashierSettingRepository.Update(entity);
                result.status = this._UnitOfWork.Commit() ? 1 : 0;

                //添加操作日志
                CreateLog(oldEntity, entity, ActionsType.Update, I18n.T("收银端-参数配置"), "", (byte)result.status);
            }
            // The cache entry is cleared only after a successful commit, in either branch.
            if (result.status == 1)
            {
                this.RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion

         

        #region 获取
        /// <summary>
        /// 根据ID获取实体
        /// </summary>
        /// <returns></returns>
        public CashierSetting GetByID()
        {
            return GetEntity();
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Uses the same key as GetCacheEntity, built from the lower-cased company code.
            LuckCache.CacheInstance.Remove($"{this._WorkContext.CompCode.ToLower()}:CashierSetting");
        }

        #endregion 

        #region 私有方法

        private CashierSetting GetCacheEntity()
        {
            return LuckCache.CacheInstance.Get($"{this._WorkContext.CompCode.ToLower()}:CashierSetting", () =>
            {
                return this.GetEntity();
            });
        }

        private CashierSetting GetEntity()
        {
            // SingleOrDefault returns null when there is no row and throws when the company has
            // more than one, so one row per CompID is expected.
            return _CashierSettingRepository.Get(p => p.CompID == this._WorkContext.CompID).SingleOrDefault();
        }


        public List<VersionMenu> GetCashierMenuSetting()
        {
            // The menu rows come out ordered by MenuSort from highest to lowest.
            string sql = $"SELECT MenuName,DefaultIcon,LightIcon,Permissions,ActionUrl FROM tbl_cashier_menu WHERE CompID={_WorkContext.CompID} order by MenuSort desc";//查询门店自定义菜单
            var dt = this._GarvetraDapperHelper.Instance.Get<VersionMenu>(sql);
            // A null or empty result becomes an empty list, so callers never get null.
            if (dt == null || !dt.Any())
            {
                dt = new List<VersionMenu>();
            }
            return dt;
        }



        public ToResultJson SaveCashierMenu(List<CashierMenu> list)
        {
            //导航菜单
            int b = 0;
            try
            {
                // Saving replaces the whole menu: all rows for the company are deleted, then the
                // given list is inserted, both in one transaction, so a failed insert keeps the
                // old rows. b is the number of rows inserted once it commits.
                var sqlArray = SqlDbTool.GetInsertSqlArray(list, "tbl_cashier_menu");
                sqlArray.Insert(0, string.Format(SqlDbTool.DELETE_TABLE_WHERE, "tbl_cashier_menu", $"CompID={_WorkContext.CompID}"));
                // An empty list inserts nothing, so b stays 0 and the failure code is returned.
                b = _GarvetraDapperWriteHelper.Instance.Execute(sqlArray) > 0 ? list.Count : 0;
            }
            catch (Exception ex)
            {
                // Any exception is logged and leaves b at 0, which leads to the failure result
                // below.
                LoggerHelper.Error("收银端设置", ex);
                new ToResultJson(0, "009902");
            }
            if (b > 0)
            {
                // The success message tells the user to log in again.
                return new ToResultJson(1, "000000", "保存成功，请重新登录");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion
    }
}
