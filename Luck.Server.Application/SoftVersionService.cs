/*
 * Reads software version records and per-version left-menu entries from the database. The whole
 * version table and each version's menu are kept in the shared LuckCache under global keys. Paging
 * and lookup by id filter the cached table in memory, so after the underlying data changes,
 * RemoveCacheList or RemoveCacheLeftMenuList must run before reads show it. Menu queries keep only
 * modules whose type is in the CompModelType setting, which defaults to 0–4.
 */
using System.Collections.Generic;
using Luck.Server.Domain.Entities;
using System.Linq;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;

namespace Luck.Server.Application
{
    public class SoftVersionService : ServiceBase
    {
        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<SoftVersion> GetByPaged(int page, int rows, out int total)
        {
            var list = GetAll();
            total = list.Count;
            // The page number is 1-based and results are newest first. For example, page 2 with
            // rows 20 skips 20 records and takes the next 20. The total counts all non-deleted
            // versions, not just this page.
            return list.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
        }

        public List<WelrelixSoftVersionListDto> GetWelrelixSoftVersionList()
        {

            // Queried directly rather than through the cache. It returns only non-deleted welrelix
            // versions with IsSelfReg 1 and VersionFlag 0.
            string sql = @"SELECT a.Id,a.VersionName,a.VersionRemark FROM tbl_v8_version a where a.IsDelete=0 AND a.AgentTag = 'welrelix' and IsSelfReg=1 and VersionFlag=0 ORDER BY a.ID";
            return _ServerDapperHelper.Instance.Get<WelrelixSoftVersionListDto>(sql);
        }

        public SoftVersion GetByID(int id)
        {
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        public List<SoftVersion> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            // The cached table holds deleted rows too, so the default path drops any row whose
            // IsDelete is not 0.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove("global:SoftVersion:All");
        }

        private List<SoftVersion> GetCacheList()
        {
            // On a cache miss the factory loads the entire table once, and that list is shared by
            // every caller until RemoveCacheList clears the key.
            return LuckCache.CacheInstance.Get("global:SoftVersion:All", () => GetList());
        }

        private List<SoftVersion> GetList()
        {
            return _ServerDapperHelper.Instance.Get<SoftVersion>("select * from tbl_v8_version");
        }

        /// <summary>
        /// 获取CRM左侧菜单
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public List<VersionMenu> GetLeftMenu(int version)
        {
            return GetCacheMenuList(version).ToList();
        }

        private List<VersionMenu> GetCacheMenuList(int version)
        {

            // Each version has its own key; version 5 maps to "global:LeftMenu:5".
            return LuckCache.CacheInstance.Get(string.Format("global:LeftMenu:{0}", version), () => GetLeftMenuList(version));
        }

        private List<VersionMenu> GetLeftMenuList(int version)
        {
            string modelTypes = Configs.AppSettingsValue("CompModelType", "");
            if (string.IsNullOrWhiteSpace(modelTypes))
            {
                modelTypes = "0,1,2,3,4";
            }
            // IFNULL turns a missing module match into ModuleType 0, so such menus pass the filter
            // whenever 0 is in the list. The setting is inserted as raw SQL text, so it must be a
            // comma-separated list of numbers.
            string sql = $"select * from (SELECT  v.MenuName,v.DefaultIcon,v.LightIcon,v.Permissions,m.ActionUrl,IFNULL(m.ModuleType,0) ModuleType,v.MenuSort FROM tbl_v8_version_cashier_menu v LEFT JOIN tbl_v8_module m ON v.Permissions = m.Permissions WHERE VersionId={version} AND IsEnable=1) tbl where ModuleType in({modelTypes}) ORDER BY MenuSort DESC";
            return _ServerDapperHelper.Instance.Get<VersionMenu>(sql);
        }

        public void RemoveCacheLeftMenuList(string VersionId)
        {
            // The string must match how the int was formatted when the entry was cached; for
            // version 5 that is "5".
            LuckCache.CacheInstance.Remove(string.Format("global:LeftMenu:{0}", VersionId)); 
        }

        public List<VersionMenu> GetLeftMenuListAll(int version)
        {
            string modelTypes = Configs.AppSettingsValue("CompModelType", "");
            if (string.IsNullOrWhiteSpace(modelTypes))
            {
                modelTypes = "0,1,2,3,4";
            }
            // Unlike GetLeftMenuList, this query is not cached. Its first branch has no version
            // filter and requires a matched module. The second branch adds this version's three
            // named menus with an empty ActionUrl, and UNION removes duplicate rows.
            string sql = $"SELECT  v.MenuName,v.DefaultIcon,v.LightIcon,v.Permissions,m.ActionUrl FROM tbl_v8_version_cashier_menu v LEFT JOIN tbl_v8_module m ON v.Permissions = m.Permissions where m.ModuleType in({modelTypes}) union SELECT v.MenuName, v.DefaultIcon, v.LightIcon, v.Permissions, '' as ActionUrl FROM tbl_v8_version_cashier_menu v where VersionId = {version} and MenuName in ('订单','交班','设置')";
            return _ServerDapperHelper.Instance.Get<VersionMenu>(sql);
        }
    }
}
