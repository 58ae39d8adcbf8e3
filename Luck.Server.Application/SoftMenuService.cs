/*
 * Loads software menus from tbl_v8_menu through the cache under one global key; GetAll clears that
 * key first, so each call reads fresh rows and caches them again.
 */
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Server.Application
{
	/// <summary>
	/// 	软件菜单服务
	/// </summary>
	public class SoftMenuService : ServiceBase
	{
		#region 构造函数
		public SoftMenuService()
			: base()
		{

		}
		#endregion

		#region 得到所有菜单
		/// <summary>
		/// 得到所有的菜单
		/// </summary>
		/// <param name="includeDelete">是否包含删除</param>
		/// <returns></returns>
		public List<SoftMenu> GetAll(bool includeDelete = false)
		{
			// Clearing first makes GetCacheList miss and run GetList, so the cached copy is
			// rebuilt on every call.
			RemoveCacheList();
			if (includeDelete)
			{
				return GetCacheList();
			}
			// Only rows with State 1 are returned unless includeDelete is set.
			return GetCacheList().Where(p => p.State == 1).ToList();
		}
		#endregion

		#region 维护缓存

		/// <summary>
		/// 移除当前的缓存
		/// </summary>
		public void RemoveCacheList()
		{
			string key = "global:SoftMenu:All";
			LuckCache.CacheInstance.Remove(key);
		}


		/// <summary>
		/// 从缓存中得到菜单信息
		/// </summary>
		/// <returns></returns>
		private List<SoftMenu> GetCacheList()
		{
			string key = "global:SoftMenu:All";
			return LuckCache.CacheInstance.Get(key,
				() => GetList());

		}

		#endregion

		#region 得到菜单列表信息
		private List<SoftMenu> GetList()
		{
			return _ServerDapperHelper.Instance.Get<SoftMenu>("select * from tbl_v8_menu");
		}
		#endregion
	}
}
