/*
 * Manages a company's roles and works out which permission codes the current user holds on the
 * current client. Create, Update and Delete change a role through the repository, commit the
 * shared unit of work, clear the company's cached role list only when the commit succeeds, and
 * then log the change with the commit result. Reads go either through that cache, keyed by the
 * lower-cased company code, or through a Dapper query on the read connection that pages roles with
 * their user counts. GetRolePermissionsByClient starts from built-in module codes, adds codes of
 * live purchased add-ons, removes codes of expired ones, and for non-admin roles narrows the
 * result to the role's stored codes for the current client type. Every role lookup is limited to
 * the company id held in the shared work context.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 角色
    /// </summary>
    public class MasterRoleService : ServiceBase
    {
        /// <summary>
        /// Roles are read and written through this repository, which shares the unit of work that
        /// Create, Update and Delete commit.
        /// </summary>
        private readonly IMasterRoleRepository _MasterRoleRepository;
        #region  构造函数
        /// <summary>
        /// Paged listing goes through Dapper on the read connection string, so it reads from that
        /// connection and not from the write context.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// _UnitOfWork and the _WorkContext member used by the other methods are not declared in
        /// this class; they are inherited. The base constructor runs before this body, which is why
        /// _UnitOfWork is already usable on the next line.
        /// </summary>
        public MasterRoleService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // The repository gets both the write context and the read context of one unit of work.
            // What it queues through Create and Update is saved only when this class later calls
            // _UnitOfWork.Commit, so the repository and the commits must share this unit of work.
            this._MasterRoleRepository = new MasterRoleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The helper is built once per service instance, for MySQL only; the paging SQL below
            // uses MySQL-only syntax such as LIMIT and FOUND_ROWS.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        #endregion
        #region 创建角色
        /// <summary>
        /// 创建角色
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(MasterRoleInputDto inputDto)
        {
            // status ends as 1 when the commit succeeds and 0 when it fails; the log entry below
            // records the same value.
            ToResultJson toResultJson = new ToResultJson();
            // A blank entity is built so that InjectFrom can copy the matching properties onto it.
            // Properties with no counterpart in the input keep their defaults unless one of the
            // calls below sets them.
            MasterRole _save = new MasterRole();
            // Fields come from the input first; everything set after this line overrides whatever
            // the caller sent for those fields.
            _save.InjectFrom(inputDto);
            // A fresh id is always generated, so any Id in the input is discarded.
            _save.Id = IdWorker.Current.nextId();
            // The user object from the context is the only argument these two calls receive, so
            // nothing from inputDto reaches them. What they record on the entity is decided inside
            // MasterRole.
            _save.Create(_WorkContext.User);
            _save.SetTenantId(_WorkContext.User);
            // This runs after InjectFrom, so the shop always comes from the current context, never
            // from the input.
            _save.ShopID = _WorkContext.ShopID;//角色要分门店的，所以门店授权才创建的时候必须选择对应的门店
            // Create only queues the new entity in the repository's context. No database write
            // happens until the Commit below, so any extra field set between these two lines is
            // still saved with the row.
            this._MasterRoleRepository.Create(_save);

            // The new row reaches the database only at this commit; before it, the role exists
            // only in the context.
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // The cached role list is cleared only after a successful commit, so a failed save
            // leaves the cache untouched.
            if (toResultJson.status == 1)
            {
                //移除缓存
                RemoveCacheList();
            }
            // The log runs for both outcomes, with null as the "before" state because the role is
            // new.
            this.CreateLog(null, _save, ActionsType.Add, I18n.T("角色管理"), "", (byte)toResultJson.status);
            // Only status is set on the result. The generated id stays on _save and is not copied
            // into the result, so a caller that needs the new role's id has to look it up again.
            return toResultJson;
        }
        #endregion
        #region 更新角色
        /// <summary>
        /// 更新角色
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(MasterRoleInputDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();
            // The lookup is limited to the current company, so an id from another company is not
            // returned here.
            MasterRole _save = this.GetByID(inputDto.Id);
            // The snapshot must be taken before InjectFrom changes _save; the log needs the state
            // before the edit as well as after it.
            MasterRole _saveOrginal = _save.DeepCopyByReflect();//克隆的对象
            // Every matching property of the input overwrites the loaded entity, including the
            // permission strings.
            _save.InjectFrom(inputDto);
            // Modify runs after InjectFrom, so anything it sets from the current user replaces
            // values the input supplied for the same fields. Placed above InjectFrom, those values
            // could be overwritten by the request.
            _save.Modify(_WorkContext.User);
            // The loaded entity itself is handed to Update, while the snapshot taken earlier is a
            // separate copy. That keeps the before state unchanged for the log call below.
            this._MasterRoleRepository.Update(_save);
            // Nothing is written before this commit; on failure the cache is kept and the log
            // records status 0.
            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            // The cache is cleared on a successful edit because GetAll and GetMasterRoleList serve
            // role names and shops from the cached list. Without this step they would keep
            // returning the values from before the edit until the cache entry went away.
            if (toResultJson.status == 1)
            {
                //移除缓存
                RemoveCacheList();
            }
            // The log receives the snapshot and the edited entity, so it can show the change.
            this.CreateLog(_saveOrginal, _save, ActionsType.Update, I18n.T("角色管理"), "", (byte)toResultJson.status);
            // As in Create, the result carries only the status. A caller checks it against 1 to
            // know whether the edit reached the database.
            return toResultJson;
        }
        #endregion
        #region 删除角色
        /// <summary>
        /// 删除角色
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson toResultJson = new ToResultJson();
            // The lookup is limited to the current company, like Update.
            var entity = this.GetByID(id);
            // This is a soft delete: the entity is marked through Remove and saved with Update,
            // and the row stays in the table.
            entity.Remove(_WorkContext.User);
            this._MasterRoleRepository.Update(entity);
            // The commit's bool becomes status 1 or 0, the same mapping that Create and Update
            // use. The cache step and the log call below both read that status, so they must stay
            // after this line.
            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;
            // The role list is cached with deleted rows included, so the cache must be cleared
            // even for a soft delete.
            if (toResultJson.status == 1)
            {
                //移除缓存
                RemoveCacheList();
            }
            // Unlike Update, no snapshot is taken here. The log gets null as the before state and
            // the entity as it stands after Remove marked it, so the entry shows the role in its
            // removed state.
            this.CreateLog(null, entity, ActionsType.Remove, I18n.T("角色管理"), "", (byte)toResultJson.status);
            return toResultJson;
        }
        #endregion
        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MasterRoleOutputDto> GetMasterRoleListByPaged(int page, int rows, out int total)
        {
            // The query is built in two layers. This builder holds the inner select of roles with
            // their user counts, and sql_query further down wraps it with LIMIT paging and the
            // total count.
            var sql = new StringBuilder();
            // Dapper maps these column names onto properties of MasterRoleOutputDto by name. The
            // MasterCount alias in the next statement must match a property of that DTO for the
            // count to come through.
            sql.Append(" SELECT r.Id,r.RoleName,r.PCPermissions,r.ClientPermissions,r.AppPermissions,r.CreateTime, ");
            // The subquery counts the users of each role within the same company, so a role shows
            // 0 users rather than null.
            sql.AppendFormat(" IFNULL((SELECT COUNT(u.Id) FROM tbl_user u where CompID={0} AND RoleId=r.Id AND IsDelete=0),0)MasterCount ", _WorkContext.CompID);
            // Sorting by CreateTime inside the inner query fixes the order before LIMIT takes the
            // page.
            sql.AppendFormat(" from tbl_user_role r where r.CompID={0} and r.IsDelete=0 ORDER BY r.CreateTime DESC ", _WorkContext.CompID);
            // Page 0 is treated as page 1. For example, page 3 with rows 20 gives LIMIT 40, 20,
            // which is rows 41 to 60.
            var _page_ = string.Format(" LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // SQL_CALC_FOUND_ROWS followed by FOUND_ROWS() returns the total row count without
            // LIMIT, from the same batch; the helper reads it into total.
            var sql_query = "SELECT SQL_CALC_FOUND_ROWS *  FROM  ({0}) tbl " + _page_ + " ; SELECT FOUND_ROWS() as total;";
            // string.Format puts the inner query in place of {0} in sql_query. The text then holds
            // two statements, the page and then SELECT FOUND_ROWS(), sent in one call on the read
            // connection. For example, page 1 with rows 10 ends the outer statement with LIMIT 0,
            // 10.
            return this._GarvetraDapperHelper.Instance.GetPaged<MasterRoleOutputDto>(string.Format(sql_query, sql.ToString()), out total);
        }


        /// <summary>
        /// 获取角色列表
        /// </summary>
        /// <returns></returns>
        public List<MasterRoleShopDto> GetMasterRoleList()
        {
            // Passing false drops soft-deleted roles.
            return GetAll(false).Select(p => new MasterRoleShopDto
            {
                Id = p.Id,
                RoleName = p.RoleName,
                ShopID = p.ShopID,
            }).ToList();
        }


        #region  根据id获取角色实体对象  
        /// <summary>
        /// 根据id获取角色实体对象
        /// </summary>
        /// <returns></returns>
        public MasterRole GetByID()
        {
            // When the context has no RoleID, the lookup runs with that empty or null id.
            return GetByID(_WorkContext.RoleID);
        }
        /// <summary>
        /// 根据id获取角色实体对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MasterRole GetByID(string id)
        {
            // The CompID filter keeps a lookup inside the current company even if another company
            // has a role with this id.
            return _MasterRoleRepository.Single(p => p.Id == id && p.CompID == _WorkContext.CompID, true);
        }
        #endregion  根据id获取角色实体对象
        #region 获取所有角色列表
        /// <summary>
        ///获取所有角色列表
        /// </summary>
        /// <returns></returns>
        public List<MasterRole> GetAll(bool includeDelete = false)
        {
            // Both branches start from the same cached list, so the IsDelete filter needs no
            // database call once the cache is filled. Only a cache miss runs the repository query
            // in GetList.
            if (includeDelete)
            {
                // This returns the cached list itself, including deleted roles.
                return GetCacheList();
            }
            else
            {
                // ToList makes a new list, so the filter never changes the cached one.
                return GetCacheList().Where(p => p.IsDelete == 0).ToList();
            }
        }
        /// <summary>
        /// 移除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // The company code is lower-cased in the key, so companies whose codes differ only in
            // case share one cache entry.
            LuckCache.CacheInstance.Remove(string.Format("{0}:MasterRole:All", _WorkContext.CompCode.ToLower()));
        }
        /// <summary>
        /// 分页获取数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MasterRole> GetByPaged(int page, int rows, out int total)
        {
            // Paging here is done in memory on the cached list, not in SQL as in
            // GetMasterRoleListByPaged, and it returns full entities with no user counts. A rows
            // value of 0, or a page past the end, returns an empty list while total still counts
            // every non-deleted role.
            var list = GetAll(false);
            // total counts all non-deleted roles, not the page size.
            total = list.Count;
            // For example, page 2 with rows 10 skips 10 and takes the next 10. LINQ treats a
            // negative skip as 0, so page 0 returns the first page.
            return list.Skip((page - 1) * rows).Take(rows).ToList();
        }
        #endregion
        #region 获取该角色所有权限

        /// <summary>
        /// Returns the permission codes the current user has on the current client type (PC, H5 or
        /// app). The list starts with built-in modules, adds purchased add-on services that have
        /// not expired, drops those of expired add-ons, and for non-admin roles keeps only codes
        /// stored on the role.
        /// </summary>
        public List<string> GetRolePermissionsByClient()
        {
            // This first empty list is only what the early return below hands back. Once a role is
            // present, list is reassigned from the module service.
            var list = new List<string>();
            // With no role in the context the result is empty, and no module or add-on lookups
            // run.
            if (string.IsNullOrEmpty(_WorkContext.RoleID))
            {
                return list;
            }
            // The client type is read once and used twice: cast to int as a filter for the
            // built-in modules, and in the switch near the end that picks which stored permission
            // string the non-admin result is narrowed to.
            var clientType = _WorkContext.ClientType;
            #region 系统内置模块
            // Built-in modules are chosen by system type, version type and client type; each
            // module supplies one permission code.
            list = new SoftModuleService().GetSystemVersionModulesByClient(_WorkContext.SystemType, _WorkContext.VersionType, (int)clientType).Select(p => p.Permissions).ToList();

            #endregion 系统内置模块
            #region 系统增值模块
            // The full add-on catalogue; each entry has an Id, a ServiceName that the switches
            // below match on, and a comma-separated Permissions string.
            var listValueService = new Luck.Server.Application.CompService().GetValueAddedServices();
            // The company's add-on purchase records. ServiceId links a record to a catalogue
            // entry; ShopID and IsPermanent decide which records apply to this shop.
            var arrayValueSeriveShops = new Luck.Server.Application.CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag);
            //增值服务模块从系统内置模块中去，因为可能会有商家自定义的内容
            if (_WorkContext.RoleID != "admin")
            {
                // GetByID() looks the role up by the context's RoleID within the current company.
                // It goes through the repository, not through the cached role list that GetAll
                // uses.
                var masterRole = GetByID();
                // When the role is not found, the result is empty, as when the context has no role.
                if (masterRole == null)
                {
                    // Returning here skips both the add-on loop and the final intersection, so
                    // none of the built-in module codes collected above reach the caller either.
                    return new List<string>();
                }
                // Past the return above, masterRole is non-null for the rest of this block, so its
                // three permission strings can be read by the Contains tests and the final switch.
                if (masterRole != null)
                {

                    // Catalogue entries are handled in order, and each one sees the codes that
                    // earlier entries added. Both the expiry check's scan of list and the
                    // !list.Any tests in the switch depend on this running state.
                    foreach (var item in listValueService)
                    {
                        // A purchase applies when it is shop-level (IsPermanent 2 or 3) for this
                        // shop, or company-level (IsPermanent 0 or 1) for any shop. Records of
                        // other values are ignored.
                        if (arrayValueSeriveShops.Any(p => p.ServiceId == item.Id && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                        {
                            // The same test as above, taking the first matching record. If a
                            // service has several matching records, only the first one is used for
                            // the expiry check.
                            var valueServiceShopData = arrayValueSeriveShops.FirstOrDefault(p => p.ServiceId == item.Id && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                            // FirstOrDefault uses the same predicate as the Any test above, so
                            // once that test has passed it returns a record. When several records
                            // match, the first in the purchase list decides expiry.
                            if (valueServiceShopData != null)
                            {
                                // Only IsPermanent 0 and 3 have an expiry date; records with 1 or
                                // 2 never expire here.
                                if (valueServiceShopData.IsPermanent == 0 || valueServiceShopData.IsPermanent == 3)
                                {
                                    // PassDate is turned into the end of its day, so a service
                                    // whose pass date is today stays live until 23:59:59 tonight.
                                    if (DateTime.Parse(valueServiceShopData.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now)
                                    {
                                        // mark stays true unless one of the add-on's own codes is
                                        // already in the list from the built-in modules.
                                        var mark = true;
                                        // An add-on with no Permissions text skips the scan, so
                                        // mark stays true and its codes are taken out by service
                                        // name in RemoveCompPermissions.
                                        if (!string.IsNullOrEmpty(item.Permissions))
                                        {
                                            // The scan checks list as it stands at this point in
                                            // the loop. That list holds the built-in codes plus
                                            // any codes that services handled earlier in this loop
                                            // have added.
                                            var arrNames = item.Permissions.Split(',');
                                            // Example: Permissions holds x.a,x.b and list already
                                            // has x.b. At i=0 no x.a is found; at i=1 x.b is
                                            // found, mark becomes false and the loop stops, so
                                            // nothing is removed for this add-on.
                                            for (int i = 0; i < arrNames.Length; i++)
                                            {
                                                // Split does not trim, so a code stored with a space
                                                // after the comma keeps that space and cannot equal
                                                // any entry in list. The catalogue codes have to be
                                                // stored without spaces for this test to match.
                                                string permission = arrNames[i];
                                                // If a built-in module already grants one of this
                                                // add-on's codes, the expired add-on removes
                                                // nothing, so built-in access is kept.
                                                if (list.Any(x => x == permission))
                                                {
                                                    mark = false;
                                                    // One shared code is enough to keep the add-on's
                                                    // codes, so the scan stops at the first match
                                                    // instead of checking the rest.
                                                    break;
                                                }
                                            }
                                        }
                                        //在增值服务内容内
                                        if (mark)
                                        {
                                            // Removes the add-on's codes that the earlier services
                                            // in this loop may have added. Since the list passed
                                            // is the same one, ref only matters if the callee
                                            // reassigns it.
                                            RemoveCompPermissions(item.ServiceName, ref list);
                                        }
                                        // An expired service never reaches the switch below, so it
                                        // grants nothing.
                                        continue;
                                    }
                                }
                                // Each block adds a group of codes only when the root code is not
                                // already in the list and the role's stored string for that client
                                // contains the root. Contains here is a substring test on the
                                // stored comma-separated text.
                                switch (item.ServiceName)
                                {
                                    // This service can add up to 27 codes: seven from the wheel
                                    // block and five from each of the other four game blocks.
                                    // Every one of them is tested against PCPermissions only.
                                    case "微信游戏":
                                        // The wheel block also adds two coupon codes, so the wheel
                                        // works without the coupon add-on. The final intersection
                                        // still drops them if the role lacks them.
                                        if (!list.Any(x => x == "marketing.center.wheel") && masterRole.PCPermissions.Contains("marketing.center.wheel"))
                                        {
                                            // Because the test is on substrings, a stored string
                                            // that holds only marketing.center.wheel.view still
                                            // contains marketing.center.wheel. The whole group is
                                            // then added here, and for a PC client the final
                                            // intersection cuts it back to the exact codes the
                                            // role lists.
                                            list.Add("marketing.center.wheel");
                                            list.Add("marketing.center.wheel.view");
                                            list.Add("marketing.center.wheel.add");
                                            list.Add("marketing.center.wheel.edit");
                                            list.Add("marketing.center.wheel.delete");
                                            //大转盘内置一些类型
                                            list.Add("marketing.center.conpon.conponstatistics");
                                            list.Add("marketing.center.conpon.conponsend");
                                        }
                                        // The five game groups are independent. Each is added or
                                        // skipped on its own root code, so a role can get the
                                        // scratch group without the wheel group, and the other way
                                        // round.
                                        if (!list.Any(x => x == "marketing.center.scratch") && masterRole.PCPermissions.Contains("marketing.center.scratch"))
                                        {
                                            list.Add("marketing.center.scratch");
                                            list.Add("marketing.center.scratch.view");
                                            list.Add("marketing.center.scratch.add");
                                            list.Add("marketing.center.scratch.edit");
                                            list.Add("marketing.center.scratch.delete");
                                        }
                                        if (!list.Any(x => x == "marketing.center.egg") && masterRole.PCPermissions.Contains("marketing.center.egg"))
                                        {
                                            list.Add("marketing.center.egg");
                                            list.Add("marketing.center.egg.view");
                                            list.Add("marketing.center.egg.add");
                                            list.Add("marketing.center.egg.edit");
                                            list.Add("marketing.center.egg.delete");
                                        }
                                        if (!list.Any(x => x == "marketing.center.shake") && masterRole.PCPermissions.Contains("marketing.center.shake"))
                                        {
                                            list.Add("marketing.center.shake");
                                            list.Add("marketing.center.shake.view");
                                            list.Add("marketing.center.shake.add");
                                            list.Add("marketing.center.shake.edit");
                                            list.Add("marketing.center.shake.delete");
                                        }
                                        if (!list.Any(x => x == "marketing.center.fruit") && masterRole.PCPermissions.Contains("marketing.center.fruit"))
                                        {
                                            list.Add("marketing.center.fruit");
                                            list.Add("marketing.center.fruit.view");
                                            list.Add("marketing.center.fruit.add");
                                            list.Add("marketing.center.fruit.edit");
                                            list.Add("marketing.center.fruit.delete");
                                        }
                                        break;
                                    // This service spans three permission strings. The order,
                                    // schedule, project, param and technician groups test
                                    // PCPermissions, and the H5 and app cashier groups further
                                    // down test their own strings. In the largest case it adds 45
                                    // codes.
                                    case "预约":
                                        if (!list.Any(x => x == "order.center.reservation") && masterRole.PCPermissions.Contains("order.center.reservation"))
                                        {
                                            list.Add("order.center.reservation");
                                            list.Add("order.center.reservation.view");
                                            list.Add("order.center.reservation.detail");
                                        }
                                        // The three schedule groups, shift, group and staff, come
                                        // with this service. The staff group has four codes, with
                                        // bindgroup and setrests in place of add, edit and delete.
                                        if (!list.Any(x => x == "staff.manager.schedule.shift") && masterRole.PCPermissions.Contains("staff.manager.schedule.shift"))
                                        {
                                            list.Add("staff.manager.schedule.shift");
                                            list.Add("staff.manager.schedule.shift.view");
                                            list.Add("staff.manager.schedule.shift.add");
                                            list.Add("staff.manager.schedule.shift.edit");
                                            list.Add("staff.manager.schedule.shift.delete");
                                        }
                                        if (!list.Any(x => x == "staff.manager.schedule.group") && masterRole.PCPermissions.Contains("staff.manager.schedule.group"))
                                        {
                                            list.Add("staff.manager.schedule.group");
                                            list.Add("staff.manager.schedule.group.view");
                                            list.Add("staff.manager.schedule.group.add");
                                            list.Add("staff.manager.schedule.group.edit");
                                            list.Add("staff.manager.schedule.group.delete");
                                        }
                                        if (!list.Any(x => x == "staff.manager.schedule.staff") && masterRole.PCPermissions.Contains("staff.manager.schedule.staff"))
                                        {
                                            list.Add("staff.manager.schedule.staff");
                                            list.Add("staff.manager.schedule.staff.view");
                                            list.Add("staff.manager.schedule.staff.bindgroup");
                                            list.Add("staff.manager.schedule.staff.setrests");
                                        }
                                        // The project group is the only one in this case with six
                                        // codes. It adds detail alongside the usual view, add,
                                        // edit and delete.
                                        if (!list.Any(x => x == "reservation.manager.project") && masterRole.PCPermissions.Contains("reservation.manager.project"))
                                        {
                                            list.Add("reservation.manager.project");
                                            list.Add("reservation.manager.project.view");
                                            list.Add("reservation.manager.project.add");
                                            list.Add("reservation.manager.project.edit");
                                            list.Add("reservation.manager.project.delete");
                                            list.Add("reservation.manager.project.detail");
                                        }
                                        // The param group has no add, edit or delete. View and
                                        // save are its only actions.
                                        if (!list.Any(x => x == "reservation.manager.param") && masterRole.PCPermissions.Contains("reservation.manager.param"))
                                        {
                                            list.Add("reservation.manager.param");
                                            list.Add("reservation.manager.param.view");
                                            list.Add("reservation.manager.param.save");

                                        }
                                        if (!list.Any(x => x == "reservation.manager.technician") && masterRole.PCPermissions.Contains("reservation.manager.technician"))
                                        {
                                            list.Add("reservation.manager.technician");
                                            list.Add("reservation.manager.technician.view");
                                            list.Add("reservation.manager.technician.add");
                                            list.Add("reservation.manager.technician.edit");
                                            list.Add("reservation.manager.technician.delete");
                                        }
                                        // The H5 and app reservation groups are checked against
                                        // ClientPermissions and AppPermissions, not PCPermissions.
                                        if (!list.Any(x => x == "h5.cashier.order.reservation") && masterRole.ClientPermissions.Contains("h5.cashier.order.reservation"))
                                        {
                                            // Seven H5 codes, including cancle and createorder.
                                            // The app block below adds the same seven actions
                                            // under app.cashier, each code spelled the same way.
                                            list.Add("h5.cashier.order.reservation");
                                            list.Add("h5.cashier.order.reservation.view");
                                            list.Add("h5.cashier.order.reservation.detail");
                                            list.Add("h5.cashier.order.reservation.cancle");
                                            list.Add("h5.cashier.order.reservation.createorder");
                                            list.Add("h5.cashier.order.reservation.add");
                                            list.Add("h5.cashier.order.reservation.edit");
                                        }
                                        if (!list.Any(x => x == "app.cashier.order.reservation") && masterRole.AppPermissions.Contains("app.cashier.order.reservation"))
                                        {
                                            list.Add("app.cashier.order.reservation");
                                            list.Add("app.cashier.order.reservation.view");
                                            list.Add("app.cashier.order.reservation.detail");
                                            list.Add("app.cashier.order.reservation.cancle");
                                            list.Add("app.cashier.order.reservation.createorder");
                                            list.Add("app.cashier.order.reservation.add");
                                            list.Add("app.cashier.order.reservation.edit");
                                        }

                                        break;
                                    // This service grants only its root code, with no sub-actions,
                                    // tested against PCPermissions.
                                    case "小程序商城多人拼团":
                                        if (!list.Any(x => x == "marketing.center.multgroup") && masterRole.PCPermissions.Contains("marketing.center.multgroup"))
                                        {
                                            list.Add("marketing.center.multgroup");
                                        }
                                        break;
                                    // Sign-in likewise grants a single root code from
                                    // PCPermissions.
                                    case "会员签到":
                                        //活动优惠》会员签到
                                        if (!list.Any(x => x == "marketing.center.signin") && masterRole.PCPermissions.Contains("marketing.center.signin"))
                                        {
                                            list.Add("marketing.center.signin");
                                        }
                                        break;
                                    // The referer block follows the pattern most cases here use:
                                    // the root plus view, add, edit and delete, five codes, all
                                    // tested against PCPermissions.
                                    case "推荐有礼":
                                        //营销中心>活动优惠》推荐有礼
                                        if (!list.Any(x => x == "marketing.center.activity.referer") && masterRole.PCPermissions.Contains("marketing.center.activity.referer"))
                                        {
                                            list.Add("marketing.center.activity.referer");
                                            list.Add("marketing.center.activity.referer.view");
                                            list.Add("marketing.center.activity.referer.add");
                                            list.Add("marketing.center.activity.referer.edit");
                                            list.Add("marketing.center.activity.referer.delete");
                                        }
                                        break;
                                    // New-member gifts use the same five-code pattern as the
                                    // referer block, under marketing.center.activity.register.
                                    case "新人有礼":
                                        if (!list.Any(x => x == "marketing.center.activity.register") && masterRole.PCPermissions.Contains("marketing.center.activity.register"))
                                        {
                                            list.Add("marketing.center.activity.register");
                                            list.Add("marketing.center.activity.register.view");
                                            list.Add("marketing.center.activity.register.add");
                                            list.Add("marketing.center.activity.register.edit");
                                            list.Add("marketing.center.activity.register.delete");
                                        }
                                        break;
                                    // Up to ten codes: five for the PC topup group and five for
                                    // the app workbench group. The app codes are spelled acitvity,
                                    // and the stored role string must hold that exact spelling for
                                    // the Contains test to pass.
                                    case "充值有礼":
                                        if (!list.Any(x => x == "marketing.center.activity.topup") && masterRole.PCPermissions.Contains("marketing.center.activity.topup"))
                                        {
                                            list.Add("marketing.center.activity.topup");
                                            list.Add("marketing.center.activity.topup.view");
                                            list.Add("marketing.center.activity.topup.add");
                                            list.Add("marketing.center.activity.topup.edit");
                                            list.Add("marketing.center.activity.topup.delete");
                                        }
                                        // Topup appears on PC and on the app workbench; each is
                                        // checked against its own permission string.
                                        if (!list.Any(x => x == "app.workbench.acitvity.topup") && masterRole.AppPermissions.Contains("app.workbench.acitvity.topup"))
                                        {
                                            list.Add("app.workbench.acitvity.topup");
                                            list.Add("app.workbench.acitvity.topup.view");
                                            list.Add("app.workbench.acitvity.topup.add");
                                            list.Add("app.workbench.acitvity.topup.edit");
                                            list.Add("app.workbench.acitvity.topup.delete");
                                        }
                                        break;
                                    // Here the app workbench group is tested before the PC group.
                                    // The order does not change the result, because the two roots
                                    // are different codes and each block tests only its own root.
                                    case "消费返利":
                                        if (!list.Any(x => x == "app.workbench.acitvity.consume") && masterRole.AppPermissions.Contains("app.workbench.acitvity.consume"))
                                        {
                                            list.Add("app.workbench.acitvity.consume");
                                            list.Add("app.workbench.acitvity.consume.view");
                                            list.Add("app.workbench.acitvity.consume.add");
                                            list.Add("app.workbench.acitvity.consume.edit");
                                            list.Add("app.workbench.acitvity.consume.delete");
                                        }
                                        if (!list.Any(x => x == "marketing.center.activity.consume") && masterRole.PCPermissions.Contains("marketing.center.activity.consume"))
                                        {
                                            list.Add("marketing.center.activity.consume");
                                            list.Add("marketing.center.activity.consume.view");
                                            list.Add("marketing.center.activity.consume.add");
                                            list.Add("marketing.center.activity.consume.edit");
                                            list.Add("marketing.center.activity.consume.delete");
                                        }
                                        break;
                                    // The coupon service grants up to ten codes: the seven-code PC
                                    // group plus three single H5 and app codes. The PC test looks
                                    // only for the root, so if the wheel block already put
                                    // conponstatistics and conponsend in the list, this block adds
                                    // them again.
                                    case "优惠券":
                                        if (!list.Any(x => x == "marketing.center.conpon") && masterRole.PCPermissions.Contains("marketing.center.conpon"))
                                        {
                                            list.Add("marketing.center.conpon");
                                            list.Add("marketing.center.conpon.view");
                                            list.Add("marketing.center.conpon.add");
                                            list.Add("marketing.center.conpon.edit");
                                            list.Add("marketing.center.conpon.delete");
                                            list.Add("marketing.center.conpon.conponstatistics");
                                            list.Add("marketing.center.conpon.conponsend");
                                        }
                                        // Coupon write-off on H5 and the app is granted separately
                                        // from the PC coupon menu, each by its own stored
                                        // permission.
                                        if (!list.Any(x => x == "h5.cashier.conpon.writeoff") && masterRole.ClientPermissions.Contains("h5.cashier.conpon.writeoff"))
                                        {
                                            list.Add("h5.cashier.conpon.writeoff");
                                        }
                                        if (!list.Any(x => x == "app.workbench.conpon.writeoff") && masterRole.AppPermissions.Contains("app.workbench.conpon.writeoff"))
                                        {
                                            list.Add("app.workbench.conpon.writeoff");
                                        }
                                        // The Contains test here is met by a stored
                                        // app.workbench.conpon.writeoff alone, since that text
                                        // contains app.workbench.conpon. The final intersection
                                        // then keeps the workbench code only if the app string
                                        // lists it exactly.
                                        if (!list.Any(x => x == "app.workbench.conpon") && masterRole.AppPermissions.Contains("app.workbench.conpon"))
                                        {
                                            list.Add("app.workbench.conpon");
                                        }
                                        break;
                                    // Nine codes, all depending on PCPermissions containing
                                    // marketing.center.qywechat. Unlike most groups, the actions
                                    // are named after features rather than view, add, edit and
                                    // delete.
                                    case "企业微信小程序":
                                        if (!list.Any(x => x == "marketing.center.qywechat") && masterRole.PCPermissions.Contains("marketing.center.qywechat"))
                                        {
                                            list.Add("marketing.center.qywechat");
                                            list.Add("marketing.center.qywechat.manger");
                                            list.Add("marketing.center.qywechat.shouquan");
                                            list.Add("marketing.center.qywechat.returnvisite");
                                            list.Add("marketing.center.qywechat.kehulist");
                                            list.Add("marketing.center.qywechat.addreturnvisite");
                                            list.Add("marketing.center.qywechat.modifyreturnvisite");
                                            list.Add("marketing.center.qywechat.delreturnvisite");
                                            list.Add("marketing.center.qywechat.tongbu");
                                        }
                                        break;
                                    case "会员标签":
                                        // Five tag codes. The test is on
                                        // marketing.center.membertag.tag, so a stored
                                        // marketing.center.membertag without the .tag part does
                                        // not pass it.
                                        if (!list.Any(x => x == "marketing.center.membertag.tag") && masterRole.PCPermissions.Contains("marketing.center.membertag.tag"))
                                        {
                                            list.Add("marketing.center.membertag.tag");
                                            list.Add("marketing.center.membertag.tag.view");
                                            list.Add("marketing.center.membertag.tag.add");
                                            list.Add("marketing.center.membertag.tag.edit");
                                            list.Add("marketing.center.membertag.tag.delete");
                                        }
                                        break;
                                    case "会员智能提醒":
                                        // Member reminders follow the five-code pattern under
                                        // marketing.center.memremind.
                                        if (!list.Any(x => x == "marketing.center.memremind") && masterRole.PCPermissions.Contains("marketing.center.memremind"))
                                        {
                                            list.Add("marketing.center.memremind");
                                            list.Add("marketing.center.memremind.view");
                                            list.Add("marketing.center.memremind.add");
                                            list.Add("marketing.center.memremind.edit");
                                            list.Add("marketing.center.memremind.delete");
                                        }
                                        break;
                                    // Nine codes. The gift card group lists its root first and
                                    // view last; the position of a code in list has no effect on
                                    // the Any lookups or the intersection.
                                    case "礼品卡":
                                        if (!list.Any(x => x == "marketing.center.giftcard") && masterRole.PCPermissions.Contains("marketing.center.giftcard"))
                                        {
                                            list.Add("marketing.center.giftcard");
                                            list.Add("marketing.center.giftcard.open");
                                            list.Add("marketing.center.giftcard.close");
                                            list.Add("marketing.center.giftcard.export");
                                            list.Add("marketing.center.giftcard.section");
                                            list.Add("marketing.center.giftcard.delete");
                                            list.Add("marketing.center.giftcard.edit");
                                            list.Add("marketing.center.giftcard.add");
                                            list.Add("marketing.center.giftcard.view");
                                        }
                                        break;
                                    // Five codes with no view action; qrcode is the fifth.
                                    case "自助买单":
                                        if (!list.Any(x => x == "marketing.center.selfpay") && masterRole.PCPermissions.Contains("marketing.center.selfpay"))
                                        {
                                            list.Add("marketing.center.selfpay");
                                            list.Add("marketing.center.selfpay.add");
                                            list.Add("marketing.center.selfpay.edit");
                                            list.Add("marketing.center.selfpay.delete");
                                            list.Add("marketing.center.selfpay.qrcode");
                                        }
                                        break;
                                    case "微商城":
                                        // The mall grants only wechat.mall. As a Contains test,
                                        // any stored code whose text includes wechat.mall also
                                        // passes it.
                                        if (!list.Any(x => x == "wechat.mall") && masterRole.PCPermissions.Contains("wechat.mall"))
                                        {
                                            list.Add("wechat.mall");
                                        }
                                        break;
                                    // Smart lights are H5 only: the test reads ClientPermissions,
                                    // so for a PC or app client the final intersection drops these
                                    // five codes.
                                    case "智能灯控":
                                        if (!list.Any(x => x == "h5.cashier.venue.smartlight") && masterRole.ClientPermissions.Contains("h5.cashier.venue.smartlight"))
                                        {
                                            list.Add("h5.cashier.venue.smartlight");
                                            list.Add("h5.cashier.venue.smartlight.delete");
                                            list.Add("h5.cashier.venue.smartlight.add");
                                            list.Add("h5.cashier.venue.smartlight.setting");
                                            list.Add("h5.cashier.venue.smartlight.view");
                                        }
                                        break;
                                    // Oil gifts follow the five-code pattern under
                                    // marketing.center.activity.oil.
                                    case "加油有礼":
                                        if (!list.Any(x => x == "marketing.center.activity.oil") && masterRole.PCPermissions.Contains("marketing.center.activity.oil"))
                                        {
                                            list.Add("marketing.center.activity.oil");
                                            list.Add("marketing.center.activity.oil.view");
                                            list.Add("marketing.center.activity.oil.add");
                                            list.Add("marketing.center.activity.oil.edit");
                                            list.Add("marketing.center.activity.oil.delete");
                                        }
                                        break;
                                    // Three codes: the root, view and save, with no add, edit or
                                    // delete.
                                    case "会员裂变":
                                        if (!list.Any(x => x == "marketing.center.memberfission") && masterRole.PCPermissions.Contains("marketing.center.memberfission"))
                                        {
                                            list.Add("marketing.center.memberfission");
                                            list.Add("marketing.center.memberfission.view");
                                            list.Add("marketing.center.memberfission.save");
                                        }
                                        break;
                                    // Automatic commission adds its single root code.
                                    case "自动提成":
                                        if (!list.Any(x => x == "staff.automaticcommission") && masterRole.PCPermissions.Contains("staff.automaticcommission"))
                                        {
                                            list.Add("staff.automaticcommission");
                                        }
                                        break;
                                    // Card-swipe limits add one code under the oils prefix.
                                    case "刷卡限制":
                                        if (!list.Any(x => x == "oils.membershipcard.limit") && masterRole.PCPermissions.Contains("oils.membershipcard.limit"))
                                        {
                                            list.Add("oils.membershipcard.limit");
                                        }
                                        break;
                                    // Seven codes: the usual five plus export and import.
                                    case "赠品管理":
                                        if (!list.Any(x => x == "goods.giveaway.manage") && masterRole.PCPermissions.Contains("goods.giveaway.manage"))
                                        {
                                            list.Add("goods.giveaway.manage");
                                            list.Add("goods.giveaway.manage.view");
                                            list.Add("goods.giveaway.manage.add");
                                            list.Add("goods.giveaway.manage.edit");
                                            list.Add("goods.giveaway.manage.delete");
                                            list.Add("goods.giveaway.manage.export");
                                            list.Add("goods.giveaway.manage.import");
                                        }
                                        break;
                                    // Ten codes in two sub-groups, timelimit and timing, each with
                                    // add, edit and delete, plus the manage root and the log code.
                                    // Only oils.pricechange.manage is tested, so either all ten
                                    // are added or none.
                                    case "油品改价":
                                        if (!list.Any(x => x == "oils.pricechange.manage") && masterRole.PCPermissions.Contains("oils.pricechange.manage"))
                                        {
                                            list.Add("oils.pricechange.manage");
                                            list.Add("oils.pricechange.timelimit");
                                            list.Add("oils.pricechange.timelimit.add");
                                            list.Add("oils.pricechange.timelimit.edit");
                                            list.Add("oils.pricechange.timelimit.delete");
                                            list.Add("oils.pricechange.timing");
                                            list.Add("oils.pricechange.timing.add");
                                            list.Add("oils.pricechange.timing.edit");
                                            list.Add("oils.pricechange.timing.delete");
                                            list.Add("oils.pricechange.log");
                                        }
                                        break;
                                    case "优惠券转赠":
                                        //转赠功能和优惠券是2个业务概念，有优惠券不代表有转赠
                                        //改成根据角色的权限判断，如果有，则默认有，否则就没有
                                        if (!list.Any(x => x == "marketing.center.conpon.conpongiven") && masterRole.PCPermissions.Contains("marketing.center.conpon.conpongiven"))
                                        {
                                            list.Add("marketing.center.conpon.conpongiven");
                                        }
                                        break;
                                    case "不记名优惠券":
                                        if (!list.Any(x => x == "marketing.center.conpon.anoanymous") && masterRole.PCPermissions.Contains("marketing.center.conpon.anoanymous"))
                                        {
                                            list.Add("marketing.center.conpon.anoanymous");
                                        }
                                        break;
                                    case "油品账户":
                                        if (!list.Any(x => x == "oils.oilsaccount") && masterRole.PCPermissions.Contains("oils.oilsaccount"))
                                        {
                                            list.Add("oils.oilsaccount");
                                        }
                                        break;
                                    // Two independent checks: goods.goodsflavor on its own, and
                                    // the five-code goods.manager.goodsflavor group. Either can be
                                    // granted without the other, depending on which codes the role
                                    // stores.
                                    case "商品规格":
                                        if (!list.Any(x => x == "goods.goodsflavor") && masterRole.PCPermissions.Contains("goods.goodsflavor"))
                                        {
                                            list.Add("goods.goodsflavor");
                                        }
                                        if (!list.Any(x => x == "goods.manager.goodsflavor") && masterRole.PCPermissions.Contains("goods.manager.goodsflavor"))
                                        {
                                            list.Add("goods.manager.goodsflavor");
                                            list.Add("goods.manager.goodsflavor.view");
                                            list.Add("goods.manager.goodsflavor.add");
                                            list.Add("goods.manager.goodsflavor.edit");
                                            list.Add("goods.manager.goodsflavor.delete");
                                        }
                                        break;
                                    // Both dining services share this block; the kitchen and
                                    // restaurant-order groups below are added for either service.
                                    case "普通点餐":
                                    // Example: with only room dining live, the ordinary block is
                                    // skipped, the room code is tested, and the shared kitchen and
                                    // order groups are still tested below. With both live, the
                                    // first to run adds the shared groups and the second skips
                                    // them through the !list.Any tests.
                                    case "房台点餐":
                                        // Only ordinary dining adds the ordinary and scan-ordering
                                        // codes.
                                        if (item.ServiceName.Equals("普通点餐"))
                                        {
                                            // Ordinary dining tests PCPermissions for its own code
                                            // and the PC scan group, and AppPermissions for the
                                            // app scan group. Each scan group has five codes.
                                            if (!list.Any(x => x == "restaurant.consume.shop.restaurantordinary") && masterRole.PCPermissions.Contains("restaurant.consume.shop.restaurantordinary"))
                                            {
                                                list.Add("restaurant.consume.shop.restaurantordinary");
                                            }
                                            if (!list.Any(x => x == "pc.consume.shop.restaurant.scan") && masterRole.PCPermissions.Contains("pc.consume.shop.restaurant.scan"))
                                            {
                                                list.Add("pc.consume.shop.restaurant.scan");
                                                list.Add("pc.consume.shop.restaurant.scan.qrcode");
                                                list.Add("pc.consume.shop.restaurant.scan.addqrcode");
                                                list.Add("pc.consume.shop.restaurant.scan.deleteqrcode");
                                                list.Add("pc.consume.shop.restaurant.scan.seting");
                                            }
                                            if (!list.Any(x => x == "app.consume.shop.restaurant.scan") && masterRole.AppPermissions.Contains("app.consume.shop.restaurant.scan"))
                                            {
                                                list.Add("app.consume.shop.restaurant.scan");
                                                list.Add("app.consume.shop.restaurant.scan.qrcode");
                                                list.Add("app.consume.shop.restaurant.scan.addqrcode");
                                                list.Add("app.consume.shop.restaurant.scan.deleteqrcode");
                                                list.Add("app.consume.shop.restaurant.scan.seting");
                                            }
                                        }
                                        // Only room dining adds the room code.
                                        if (item.ServiceName.Equals("房台点餐"))
                                        {
                                            // Room dining adds only
                                            // restaurant.consume.shop.restaurantroom on its own;
                                            // the rest of what it grants comes from the shared
                                            // blocks below.
                                            if (!list.Any(x => x == "restaurant.consume.shop.restaurantroom") && masterRole.PCPermissions.Contains("restaurant.consume.shop.restaurantroom"))
                                            {
                                                list.Add("restaurant.consume.shop.restaurantroom");
                                            }
                                        }
                                        // The kitchen setting and dining-order groups are added
                                        // for either dining service, each subject to the role's
                                        // stored permission.
                                        if (!list.Any(x => x == "shop.backkitchen.seting") && masterRole.PCPermissions.Contains("shop.backkitchen.seting"))
                                        {
                                            // The kitchen settings are split by string:
                                            // shop.backkitchen.seting tests PCPermissions and
                                            // shop.app.backkitchen.seting tests AppPermissions.
                                            list.Add("shop.backkitchen.seting");
                                        }
                                        if (!list.Any(x => x == "shop.app.backkitchen.seting") && masterRole.AppPermissions.Contains("shop.app.backkitchen.seting"))
                                        {
                                            list.Add("shop.app.backkitchen.seting");
                                        }
                                        // The H5 and app dining-order groups have eleven codes
                                        // each, tested against ClientPermissions and
                                        // AppPermissions respectively. Up to 24 shared codes can
                                        // come from these four blocks.
                                        if (!list.Any(x => x == "h5.cashier.order.cunsume.restaurant") && masterRole.ClientPermissions.Contains("h5.cashier.order.cunsume.restaurant"))
                                        {
                                            list.Add("h5.cashier.order.cunsume.restaurant");
                                            list.Add("h5.cashier.order.cunsume.restaurant.view");
                                            list.Add("h5.cashier.order.cunsume.restaurant.receiving");
                                            list.Add("h5.cashier.order.cunsume.restaurant.rejection");
                                            list.Add("h5.cashier.order.cunsume.restaurant.callno");
                                            list.Add("h5.cashier.order.cunsume.restaurant.eat");
                                            list.Add("h5.cashier.order.cunsume.restaurant.print");
                                            list.Add("h5.cashier.order.cunsume.restaurant.details");
                                            list.Add("h5.cashier.order.cunsume.restaurant.revokeorder");
                                            list.Add("h5.cashier.order.cunsume.restaurant.returnfood");
                                            list.Add("h5.cashier.order.cunsume.restaurant.unlock");
                                        }
                                        if (!list.Any(x => x == "app.cashier.order.cunsume.restaurant") && masterRole.AppPermissions.Contains("app.cashier.order.cunsume.restaurant"))
                                        {
                                            list.Add("app.cashier.order.cunsume.restaurant");
                                            list.Add("app.cashier.order.cunsume.restaurant.view");
                                            list.Add("app.cashier.order.cunsume.restaurant.receiving");
                                            list.Add("app.cashier.order.cunsume.restaurant.rejection");
                                            list.Add("app.cashier.order.cunsume.restaurant.callno");
                                            list.Add("app.cashier.order.cunsume.restaurant.eat");
                                            list.Add("app.cashier.order.cunsume.restaurant.print");
                                            list.Add("app.cashier.order.cunsume.restaurant.details");
                                            list.Add("app.cashier.order.cunsume.restaurant.revokeorder");
                                            list.Add("app.cashier.order.cunsume.restaurant.returnfood");
                                            list.Add("app.cashier.order.cunsume.restaurant.unlock");
                                        }
                                        break;
                                    case "赠送账户":
                                        // Single-code grants such as this one have a matching
                                        // single Remove in RemoveCompPermissions.
                                        if (!list.Any(x => x == "member.account.giveaccount") && masterRole.PCPermissions.Contains("member.account.giveaccount"))
                                        {
                                            list.Add("member.account.giveaccount");
                                        }
                                        break;
                                    case "商品多门店设置":
                                        // Multi-shop goods settings add one code, tested against
                                        // PCPermissions.
                                        if (!list.Any(x => x == "goods.manager.goodsshopsetting") && masterRole.PCPermissions.Contains("goods.manager.goodsshopsetting"))
                                        {
                                            list.Add("goods.manager.goodsshopsetting");
                                        }
                                        break;
                                    case "预付款":
                                        //预付款是封闭式消费中一部分，禁用封闭式消费功能，就不应该显示预付款菜单
                                        if (!list.Any(x => x == "consumption.advancepayment") && masterRole.PCPermissions.Contains("consumption.advancepayment"))
                                        {
                                            list.Add("consumption.advancepayment");
                                        }
                                        break;
                                    // Unlike every other case in this branch, the group-buying
                                    // codes are added with no role test. For a non-admin role they
                                    // are narrowed only by the intersection at the end.
                                    case "第三方团购券":
                                        //现在团购券是加盟商的一个功能，所以要指定中间这几个功能，在后台不显示菜单
                                        if (!list.Any(x => x == "groupbuying.manager.groupbuyingcouponotherside"))
                                        {
                                            list.Add("groupbuying.manager.groupbuyingcouponotherside");
                                        }
                                        if (!list.Any(x => x == "groupbuying.manager.shopset"))
                                        {
                                            // Nine group-buying codes in total: one, then three,
                                            // then three, then one each for H5 and the app.
                                            list.Add("groupbuying.manager.shopset");
                                            list.Add("groupbuying.manager.shopset.view");
                                            list.Add("groupbuying.manager.shopset.operation");
                                        }
                                        if (!list.Any(x => x == "groupbuying.manager.couponwriteoff"))
                                        {
                                            list.Add("groupbuying.manager.couponwriteoff");
                                            list.Add("groupbuying.manager.couponwriteoff.view");
                                            list.Add("groupbuying.manager.couponwriteoff.operation");
                                        }
                                        if (!list.Any(x => x == "h5.cashier.groupbuyingcouponwriteoff"))
                                        {
                                            list.Add("h5.cashier.groupbuyingcouponwriteoff");
                                        }
                                        if (!list.Any(x => x == "app.cashier.groupbuyingcouponwriteoff"))
                                        {
                                            list.Add("app.cashier.groupbuyingcouponwriteoff");
                                        }
                                        break;
                                    // A service name with no case here adds nothing, even when it
                                    // is purchased and live. Its catalogue Permissions are used
                                    // only by the expiry scan above.
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    //移除原先不该有的权限
                    var arrPermission = new List<string>();
                    // The stored string that matches the request's client acts as the allow list
                    // for every code collected so far, built-in and add-on alike.
                    switch (clientType)
                    {
                        case ClientTypeEnum.PC:
                            // Each client type uses its own stored string: PCPermissions for PC,
                            // ClientPermissions for H5, AppPermissions for the app.
                            arrPermission = masterRole.PCPermissions.SplitToList(',');
                            break;
                        case ClientTypeEnum.H5:
                            arrPermission = masterRole.ClientPermissions.SplitToList(',');
                            break;
                        // The three stored strings are independent, so a role can allow a code on
                        // the app while PC and H5 do not list it.
                        case ClientTypeEnum.APP:
                            arrPermission = masterRole.AppPermissions.SplitToList(',');
                            break;
                        // Any other client type leaves arrPermission empty before the
                        // intersection.
                        default:
                            break;
                    }
                    // list is replaced by what IntersectWith returns. How it treats duplicate
                    // entries in either input is decided inside ListHelper.
                    list = ListHelper.IntersectWith(list, arrPermission);
                }
            }
            else
            {
                // The admin branch applies the same purchase matching and expiry rules as above,
                // but grants every code of each live service with no role checks and no final
                // intersection.
                foreach (var item in listValueService)
                {
                    // The same matching rule as the non-admin branch: shop-level records (2 or 3)
                    // for this shop, or company-level records (0 or 1).
                    if (arrayValueSeriveShops.Any(p => p.ServiceId == item.Id && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1))))
                    {
                        // The predicate is the same as in the Any test above, so the admin branch
                        // also takes the first matching purchase record for the expiry check.
                        var valueServiceShopData = arrayValueSeriveShops.FirstOrDefault(p => p.ServiceId == item.Id && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                        if (valueServiceShopData != null)
                        {
                            // IsPermanent 1 and 2 skip the expiry check, so an admin keeps those
                            // services whatever PassDate holds.
                            if (valueServiceShopData.IsPermanent == 0 || valueServiceShopData.IsPermanent == 3)
                            {
                                // The same end-of-day expiry as above; an expired service only
                                // removes codes and then skips the switch.
                                if (DateTime.Parse(valueServiceShopData.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now)
                                {
                                    // As in the non-admin branch, mark reflects the list at this
                                    // point of the loop: built-in codes plus those granted by
                                    // services earlier in listValueService.
                                    var mark = true;
                                    if (!string.IsNullOrEmpty(item.Permissions))
                                    {
                                        var arrNames = item.Permissions.Split(',');
                                        for (int i = 0; i < arrNames.Length; i++)
                                        {
                                            string permission = arrNames[i];
                                            if (list.Any(x => x == permission))
                                            {
                                                mark = false;
                                                break;
                                            }
                                        }
                                    }
                                    //在增值服务内容内
                                    if (mark)
                                    {
                                        // Both branches call the same removal table, so the code
                                        // lists in RemoveCompPermissions have to stay in step with
                                        // what both switches grant.
                                        RemoveCompPermissions(item.ServiceName, ref list);
                                    }
                                    // An expired service grants nothing, even to admin.
                                    continue;
                                }
                            }
                            // The admin switch has the same 32 case labels as the non-admin one.
                            // Each block matches its non-admin counterpart without the role test,
                            // apart from the wheel and coupon blocks.
                            switch (item.ServiceName)
                            {
                                // Unlike the non-admin wheel block, this one does not add the two
                                // coupon codes. In this branch an admin gets them only from the
                                // coupon service or from the built-in modules.
                                case "微信游戏":
                                    if (!list.Any(x => x == "marketing.center.wheel"))
                                    {
                                        list.Add("marketing.center.wheel");
                                        list.Add("marketing.center.wheel.view");
                                        list.Add("marketing.center.wheel.add");
                                        list.Add("marketing.center.wheel.edit");
                                        list.Add("marketing.center.wheel.delete");
                                    }
                                    if (!list.Any(x => x == "marketing.center.scratch"))
                                    {
                                        list.Add("marketing.center.scratch");
                                        list.Add("marketing.center.scratch.view");
                                        list.Add("marketing.center.scratch.add");
                                        list.Add("marketing.center.scratch.edit");
                                        list.Add("marketing.center.scratch.delete");
                                    }
                                    if (!list.Any(x => x == "marketing.center.egg"))
                                    {
                                        list.Add("marketing.center.egg");
                                        list.Add("marketing.center.egg.view");
                                        list.Add("marketing.center.egg.add");
                                        list.Add("marketing.center.egg.edit");
                                        list.Add("marketing.center.egg.delete");
                                    }
                                    if (!list.Any(x => x == "marketing.center.shake"))
                                    {
                                        list.Add("marketing.center.shake");
                                        list.Add("marketing.center.shake.view");
                                        list.Add("marketing.center.shake.add");
                                        list.Add("marketing.center.shake.edit");
                                        list.Add("marketing.center.shake.delete");
                                    }
                                    if (!list.Any(x => x == "marketing.center.fruit"))
                                    {
                                        list.Add("marketing.center.fruit");
                                        list.Add("marketing.center.fruit.view");
                                        list.Add("marketing.center.fruit.add");
                                        list.Add("marketing.center.fruit.edit");
                                        list.Add("marketing.center.fruit.delete");
                                    }
                                    break;
                                // For admin the reservation service adds each of its nine groups
                                // whenever the group's root is missing, up to 45 codes, with no
                                // role string consulted.
                                case "预约":
                                    if (!list.Any(x => x == "order.center.reservation"))
                                    {
                                        list.Add("order.center.reservation");
                                        list.Add("order.center.reservation.view");
                                        list.Add("order.center.reservation.detail");
                                    }
                                    if (!list.Any(x => x == "staff.manager.schedule.shift"))
                                    {
                                        list.Add("staff.manager.schedule.shift");
                                        list.Add("staff.manager.schedule.shift.view");
                                        list.Add("staff.manager.schedule.shift.add");
                                        list.Add("staff.manager.schedule.shift.edit");
                                        list.Add("staff.manager.schedule.shift.delete");
                                    }
                                    if (!list.Any(x => x == "staff.manager.schedule.group"))
                                    {
                                        list.Add("staff.manager.schedule.group");
                                        list.Add("staff.manager.schedule.group.view");
                                        list.Add("staff.manager.schedule.group.add");
                                        list.Add("staff.manager.schedule.group.edit");
                                        list.Add("staff.manager.schedule.group.delete");
                                    }
                                    if (!list.Any(x => x == "staff.manager.schedule.staff"))
                                    {
                                        list.Add("staff.manager.schedule.staff");
                                        list.Add("staff.manager.schedule.staff.view");
                                        list.Add("staff.manager.schedule.staff.bindgroup");
                                        list.Add("staff.manager.schedule.staff.setrests");
                                    }
                                    if (!list.Any(x => x == "reservation.manager.project"))
                                    {
                                        list.Add("reservation.manager.project");
                                        list.Add("reservation.manager.project.view");
                                        list.Add("reservation.manager.project.add");
                                        list.Add("reservation.manager.project.edit");
                                        list.Add("reservation.manager.project.delete");
                                        list.Add("reservation.manager.project.detail");
                                    }
                                    if (!list.Any(x => x == "reservation.manager.param"))
                                    {
                                        list.Add("reservation.manager.param");
                                        list.Add("reservation.manager.param.view");
                                        list.Add("reservation.manager.param.save");

                                    }
                                    // The H5 reservation group sits between the param and
                                    // technician groups here; the order of blocks in a case does
                                    // not change which codes end up in list.
                                    if (!list.Any(x => x == "h5.cashier.order.reservation"))
                                    {
                                        list.Add("h5.cashier.order.reservation");
                                        list.Add("h5.cashier.order.reservation.view");
                                        list.Add("h5.cashier.order.reservation.detail");
                                        list.Add("h5.cashier.order.reservation.cancle");
                                        list.Add("h5.cashier.order.reservation.createorder");
                                        list.Add("h5.cashier.order.reservation.add");
                                        list.Add("h5.cashier.order.reservation.edit");
                                    }
                                    if (!list.Any(x => x == "reservation.manager.technician"))
                                    {
                                        list.Add("reservation.manager.technician");
                                        list.Add("reservation.manager.technician.view");
                                        list.Add("reservation.manager.technician.add");
                                        list.Add("reservation.manager.technician.edit");
                                        list.Add("reservation.manager.technician.delete");
                                    }
                                    if (!list.Any(x => x == "app.cashier.order.reservation"))
                                    {
                                        list.Add("app.cashier.order.reservation");
                                        list.Add("app.cashier.order.reservation.view");
                                        list.Add("app.cashier.order.reservation.detail");
                                        list.Add("app.cashier.order.reservation.cancle");
                                        list.Add("app.cashier.order.reservation.createorder");
                                        list.Add("app.cashier.order.reservation.add");
                                        list.Add("app.cashier.order.reservation.edit");
                                    }
                                    break;
                                // Sign-in adds its one code for admin whenever the service is
                                // live.
                                case "会员签到":
                                    //活动优惠》会员签到
                                    if (!list.Any(x => x == "marketing.center.signin"))
                                    {
                                        list.Add("marketing.center.signin");
                                    }
                                    break;
                                case "推荐有礼":
                                    //营销中心>活动优惠》推荐有礼
                                    if (!list.Any(x => x == "marketing.center.activity.referer"))
                                    {
                                        list.Add("marketing.center.activity.referer");
                                        list.Add("marketing.center.activity.referer.view");
                                        list.Add("marketing.center.activity.referer.add");
                                        list.Add("marketing.center.activity.referer.edit");
                                        list.Add("marketing.center.activity.referer.delete");
                                    }
                                    break;
                                case "新人有礼":
                                    if (!list.Any(x => x == "marketing.center.activity.register"))
                                    {
                                        list.Add("marketing.center.activity.register");
                                        list.Add("marketing.center.activity.register.view");
                                        list.Add("marketing.center.activity.register.add");
                                        list.Add("marketing.center.activity.register.edit");
                                        list.Add("marketing.center.activity.register.delete");
                                    }
                                    break;
                                // Both topup groups are added for admin, ten codes in all,
                                // regardless of client type, because this branch has no final
                                // intersection.
                                case "充值有礼":
                                    if (!list.Any(x => x == "marketing.center.activity.topup"))
                                    {
                                        list.Add("marketing.center.activity.topup");
                                        list.Add("marketing.center.activity.topup.view");
                                        list.Add("marketing.center.activity.topup.add");
                                        list.Add("marketing.center.activity.topup.edit");
                                        list.Add("marketing.center.activity.topup.delete");
                                    }
                                    if (!list.Any(x => x == "app.workbench.acitvity.topup"))
                                    {
                                        list.Add("app.workbench.acitvity.topup");
                                        list.Add("app.workbench.acitvity.topup.view");
                                        list.Add("app.workbench.acitvity.topup.add");
                                        list.Add("app.workbench.acitvity.topup.edit");
                                        list.Add("app.workbench.acitvity.topup.delete");
                                    }
                                    break;
                                case "消费返利":
                                    if (!list.Any(x => x == "app.workbench.acitvity.consume"))
                                    {
                                        list.Add("app.workbench.acitvity.consume");
                                        list.Add("app.workbench.acitvity.consume.view");
                                        list.Add("app.workbench.acitvity.consume.add");
                                        list.Add("app.workbench.acitvity.consume.edit");
                                        list.Add("app.workbench.acitvity.consume.delete");
                                    }
                                    if (!list.Any(x => x == "marketing.center.activity.consume"))
                                    {
                                        list.Add("marketing.center.activity.consume");
                                        list.Add("marketing.center.activity.consume.view");
                                        list.Add("marketing.center.activity.consume.add");
                                        list.Add("marketing.center.activity.consume.edit");
                                        list.Add("marketing.center.activity.consume.delete");
                                    }
                                    break;
                                // The whole ten-code coupon set depends on this one root test. If
                                // marketing.center.conpon is already in the list, this block adds
                                // none of the write-off codes either.
                                case "优惠券":
                                    if (!list.Any(x => x == "marketing.center.conpon"))
                                    {
                                        list.Add("marketing.center.conpon");
                                        list.Add("marketing.center.conpon.view");
                                        list.Add("marketing.center.conpon.add");
                                        list.Add("marketing.center.conpon.edit");
                                        list.Add("marketing.center.conpon.delete");
                                        list.Add("marketing.center.conpon.conponstatistics");
                                        list.Add("marketing.center.conpon.conponsend");
                                        // For admin, the coupon group also brings the H5 and app
                                        // write-off codes and the workbench coupon code in one
                                        // step.
                                        list.Add("h5.cashier.conpon.writeoff");
                                        list.Add("app.workbench.conpon.writeoff");
                                        list.Add("app.workbench.conpon");
                                    }
                                    break;
                                case "企业微信小程序":
                                    // Nine enterprise-chat codes, the same set the non-admin block
                                    // adds.
                                    if (!list.Any(x => x == "marketing.center.qywechat"))
                                    {
                                        list.Add("marketing.center.qywechat");
                                        list.Add("marketing.center.qywechat.manger");
                                        list.Add("marketing.center.qywechat.shouquan");
                                        list.Add("marketing.center.qywechat.returnvisite");
                                        list.Add("marketing.center.qywechat.kehulist");
                                        list.Add("marketing.center.qywechat.addreturnvisite");
                                        list.Add("marketing.center.qywechat.modifyreturnvisite");
                                        list.Add("marketing.center.qywechat.delreturnvisite");
                                        list.Add("marketing.center.qywechat.tongbu");
                                    }
                                    break;
                                case "会员标签":
                                    //这个功能后台功能菜单权限就有，比如会员特征标签，只要开通增值服务了，那差不多的权限码都有
                                    //它是服务于会员类目的操作，这个是菜单权限码
                                    //现在直接判断是否有增值服务，能直接权限里加代码了
                                    if (!list.Any(x => x == "marketing.center.membertag.tag"))
                                    {
                                        list.Add("marketing.center.membertag.tag");
                                        list.Add("marketing.center.membertag.tag.view");
                                        list.Add("marketing.center.membertag.tag.add");
                                        list.Add("marketing.center.membertag.tag.edit");
                                        list.Add("marketing.center.membertag.tag.delete");
                                    }
                                    break;
                                case "会员智能提醒":
                                    if (!list.Any(x => x == "marketing.center.memremind"))
                                    {
                                        list.Add("marketing.center.memremind");
                                        list.Add("marketing.center.memremind.view");
                                        list.Add("marketing.center.memremind.add");
                                        list.Add("marketing.center.memremind.edit");
                                        list.Add("marketing.center.memremind.delete");
                                    }
                                    break;
                                case "礼品卡":
                                    if (!list.Any(x => x == "marketing.center.giftcard"))
                                    {
                                        list.Add("marketing.center.giftcard");
                                        list.Add("marketing.center.giftcard.open");
                                        list.Add("marketing.center.giftcard.close");
                                        list.Add("marketing.center.giftcard.export");
                                        list.Add("marketing.center.giftcard.section");
                                        list.Add("marketing.center.giftcard.delete");
                                        list.Add("marketing.center.giftcard.edit");
                                        list.Add("marketing.center.giftcard.add");
                                        list.Add("marketing.center.giftcard.view");
                                    }
                                    break;
                                case "自助买单":
                                    if (!list.Any(x => x == "marketing.center.selfpay"))
                                    {
                                        list.Add("marketing.center.selfpay");
                                        list.Add("marketing.center.selfpay.add");
                                        list.Add("marketing.center.selfpay.edit");
                                        list.Add("marketing.center.selfpay.delete");
                                        list.Add("marketing.center.selfpay.qrcode");
                                    }
                                    break;
                                case "微商城":
                                    if (!list.Any(x => x == "wechat.mall"))
                                    {
                                        list.Add("wechat.mall");
                                    }
                                    break;
                                // This case sits later in the admin switch than in the non-admin
                                // one; case order in a switch does not affect which block runs.
                                case "小程序商城多人拼团":
                                    if (!list.Any(x => x == "marketing.center.multgroup"))
                                    {
                                        list.Add("marketing.center.multgroup");
                                    }
                                    break;
                                // For admin the smart light codes are kept on every client type,
                                // since no intersection follows in this branch.
                                case "智能灯控":
                                    if (!list.Any(x => x == "h5.cashier.venue.smartlight"))
                                    {
                                        list.Add("h5.cashier.venue.smartlight");
                                        list.Add("h5.cashier.venue.smartlight.delete");
                                        list.Add("h5.cashier.venue.smartlight.add");
                                        list.Add("h5.cashier.venue.smartlight.setting");
                                        list.Add("h5.cashier.venue.smartlight.view");
                                    }
                                    break;
                                case "加油有礼":
                                    if (!list.Any(x => x == "marketing.center.activity.oil"))
                                    {
                                        list.Add("marketing.center.activity.oil");
                                        list.Add("marketing.center.activity.oil.view");
                                        list.Add("marketing.center.activity.oil.add");
                                        list.Add("marketing.center.activity.oil.edit");
                                        list.Add("marketing.center.activity.oil.delete");
                                    }
                                    break;
                                case "会员裂变":
                                    if (!list.Any(x => x == "marketing.center.memberfission"))
                                    {
                                        list.Add("marketing.center.memberfission");
                                        list.Add("marketing.center.memberfission.view");
                                        list.Add("marketing.center.memberfission.save");
                                    }
                                    break;
                                case "自动提成":
                                    if (!list.Any(x => x == "staff.automaticcommission"))
                                    {
                                        list.Add("staff.automaticcommission");
                                    }
                                    break;
                                case "刷卡限制":
                                    if (!list.Any(x => x == "oils.membershipcard.limit"))
                                    {
                                        list.Add("oils.membershipcard.limit");
                                    }
                                    break;
                                case "赠品管理":
                                    if (!list.Any(x => x == "goods.giveaway.manage"))
                                    {
                                        list.Add("goods.giveaway.manage");
                                        list.Add("goods.giveaway.manage.view");
                                        list.Add("goods.giveaway.manage.add");
                                        list.Add("goods.giveaway.manage.edit");
                                        list.Add("goods.giveaway.manage.delete");
                                        list.Add("goods.giveaway.manage.export");
                                        list.Add("goods.giveaway.manage.import");
                                    }
                                    break;
                                case "油品改价":
                                    // Ten price-change codes, added together on the manage root as
                                    // in the non-admin branch.
                                    if (!list.Any(x => x == "oils.pricechange.manage"))
                                    {
                                        list.Add("oils.pricechange.manage");
                                        list.Add("oils.pricechange.timelimit");
                                        list.Add("oils.pricechange.timelimit.add");
                                        list.Add("oils.pricechange.timelimit.edit");
                                        list.Add("oils.pricechange.timelimit.delete");
                                        list.Add("oils.pricechange.timing");
                                        list.Add("oils.pricechange.timing.add");
                                        list.Add("oils.pricechange.timing.edit");
                                        list.Add("oils.pricechange.timing.delete");
                                        list.Add("oils.pricechange.log");
                                    }
                                    break;
                                case "优惠券转赠":
                                    //转赠功能和优惠券是2个业务概念，有优惠券不代表有转赠
                                    if (!list.Any(x => x == "marketing.center.conpon.conpongiven"))
                                    {
                                        list.Add("marketing.center.conpon.conpongiven");
                                    }
                                    break;
                                case "不记名优惠券":
                                    if (!list.Any(x => x == "marketing.center.conpon.anoanymous"))
                                    {
                                        list.Add("marketing.center.conpon.anoanymous");
                                    }
                                    break;
                                case "油品账户":
                                    if (!list.Any(x => x == "oils.oilsaccount"))
                                    {
                                        list.Add("oils.oilsaccount");
                                    }
                                    break;
                                case "商品规格":
                                    if (!list.Any(x => x == "goods.goodsflavor"))
                                    {
                                        list.Add("goods.goodsflavor");
                                    }
                                    if (!list.Any(x => x == "goods.manager.goodsflavor"))
                                    {
                                        list.Add("goods.manager.goodsflavor");
                                        list.Add("goods.manager.goodsflavor.view");
                                        list.Add("goods.manager.goodsflavor.add");
                                        list.Add("goods.manager.goodsflavor.edit");
                                        list.Add("goods.manager.goodsflavor.delete");
                                    }
                                    break;
                                // The same shared dining logic as the non-admin branch, without
                                // role tests: both services add the kitchen codes and the two
                                // eleven-code order groups, and only the first of the two to run
                                // actually adds them.
                                case "普通点餐":
                                case "房台点餐":
                                    if (item.ServiceName.Equals("普通点餐"))
                                    {
                                        if (!list.Any(x => x == "restaurant.consume.shop.restaurantordinary"))
                                        {
                                            list.Add("restaurant.consume.shop.restaurantordinary");
                                        }
                                        if (!list.Any(x => x == "pc.consume.shop.restaurant.scan"))
                                        {
                                            list.Add("pc.consume.shop.restaurant.scan");
                                            list.Add("pc.consume.shop.restaurant.scan.qrcode");
                                            list.Add("pc.consume.shop.restaurant.scan.addqrcode");
                                            list.Add("pc.consume.shop.restaurant.scan.deleteqrcode");
                                            list.Add("pc.consume.shop.restaurant.scan.seting");
                                        }
                                        if (!list.Any(x => x == "app.consume.shop.restaurant.scan"))
                                        {
                                            list.Add("app.consume.shop.restaurant.scan");
                                            list.Add("app.consume.shop.restaurant.scan.qrcode");
                                            list.Add("app.consume.shop.restaurant.scan.addqrcode");
                                            list.Add("app.consume.shop.restaurant.scan.deleteqrcode");
                                            list.Add("app.consume.shop.restaurant.scan.seting");
                                        }
                                    }
                                    if (item.ServiceName.Equals("房台点餐"))
                                    {
                                        if (!list.Any(x => x == "restaurant.consume.shop.restaurantroom"))
                                        {
                                            list.Add("restaurant.consume.shop.restaurantroom");
                                        }
                                    }
                                    if (!list.Any(x => x == "shop.backkitchen.seting"))
                                    {
                                        list.Add("shop.backkitchen.seting");
                                    }
                                    if (!list.Any(x => x == "shop.app.backkitchen.seting"))
                                    {
                                        list.Add("shop.app.backkitchen.seting");
                                    }
                                    if (!list.Any(x => x == "h5.cashier.order.cunsume.restaurant"))
                                    {
                                        list.Add("h5.cashier.order.cunsume.restaurant");
                                        list.Add("h5.cashier.order.cunsume.restaurant.view");
                                        list.Add("h5.cashier.order.cunsume.restaurant.receiving");
                                        list.Add("h5.cashier.order.cunsume.restaurant.rejection");
                                        list.Add("h5.cashier.order.cunsume.restaurant.callno");
                                        list.Add("h5.cashier.order.cunsume.restaurant.eat");
                                        list.Add("h5.cashier.order.cunsume.restaurant.print");
                                        list.Add("h5.cashier.order.cunsume.restaurant.details");
                                        list.Add("h5.cashier.order.cunsume.restaurant.revokeorder");
                                        list.Add("h5.cashier.order.cunsume.restaurant.returnfood");
                                        list.Add("h5.cashier.order.cunsume.restaurant.unlock");
                                    }
                                    if (!list.Any(x => x == "app.cashier.order.cunsume.restaurant"))
                                    {
                                        list.Add("app.cashier.order.cunsume.restaurant");
                                        list.Add("app.cashier.order.cunsume.restaurant.view");
                                        list.Add("app.cashier.order.cunsume.restaurant.receiving");
                                        list.Add("app.cashier.order.cunsume.restaurant.rejection");
                                        list.Add("app.cashier.order.cunsume.restaurant.callno");
                                        list.Add("app.cashier.order.cunsume.restaurant.eat");
                                        list.Add("app.cashier.order.cunsume.restaurant.print");
                                        list.Add("app.cashier.order.cunsume.restaurant.details");
                                        list.Add("app.cashier.order.cunsume.restaurant.revokeorder");
                                        list.Add("app.cashier.order.cunsume.restaurant.returnfood");
                                        list.Add("app.cashier.order.cunsume.restaurant.unlock");
                                    }
                                    break;
                                case "赠送账户":
                                    if (!list.Any(x => x == "member.account.giveaccount"))
                                    {
                                        list.Add("member.account.giveaccount");
                                    }
                                    break;
                                case "商品多门店设置":
                                    if (!list.Any(x => x == "goods.manager.goodsshopsetting"))
                                    {
                                        list.Add("goods.manager.goodsshopsetting");
                                    }
                                    break;
                                case "预付款":
                                    //预付款是封闭式消费中一部分，禁用封闭式消费功能，就不应该显示预付款菜单
                                    if (!list.Any(x => x == "consumption.advancepayment"))
                                    {
                                        list.Add("consumption.advancepayment");
                                    }
                                    break;
                                // The group-buying codes are added the same way in both branches,
                                // since neither has a role test; for admin there is also no later
                                // intersection.
                                case "第三方团购券":
                                    //现在团购券是加盟商的一个功能，所以要指定中间这几个功能，在后台不显示菜单
                                    if (!list.Any(x => x == "groupbuying.manager.groupbuyingcouponotherside"))
                                    {
                                        list.Add("groupbuying.manager.groupbuyingcouponotherside");
                                    }
                                    if (!list.Any(x => x == "groupbuying.manager.shopset"))
                                    {
                                        list.Add("groupbuying.manager.shopset");
                                        list.Add("groupbuying.manager.shopset.view");
                                        list.Add("groupbuying.manager.shopset.operation");
                                    }
                                    if (!list.Any(x => x == "groupbuying.manager.couponwriteoff"))
                                    {
                                        list.Add("groupbuying.manager.couponwriteoff");
                                        list.Add("groupbuying.manager.couponwriteoff.view");
                                        list.Add("groupbuying.manager.couponwriteoff.operation");
                                    }
                                    if (!list.Any(x => x == "h5.cashier.groupbuyingcouponwriteoff"))
                                    {
                                        list.Add("h5.cashier.groupbuyingcouponwriteoff");
                                    }
                                    if (!list.Any(x => x == "app.cashier.groupbuyingcouponwriteoff"))
                                    {
                                        list.Add("app.cashier.groupbuyingcouponwriteoff");
                                    }
                                    break;
                                // Unknown service names are ignored here as well.
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            #endregion 系统增值模块
            // The list can contain duplicate codes when several services add the same code, as the
            // wheel and coupon groups do.
            return list;

        }

        /// <summary>
        /// Loads all of the company's roles, deleted ones included, from the cache. On a miss the
        /// loader reads them from the database under the same key that RemoveCacheList clears.
        /// </summary>
        private List<MasterRole> GetCacheList()
        {
            // The key must stay identical to the one RemoveCacheList builds, or writes will stop
            // clearing this entry. For company code ABC both build abc:MasterRole:All.
            return LuckCache.CacheInstance.Get(string.Format("{0}:MasterRole:All", _WorkContext.CompCode.ToLower()),
                () => {
                    // The lambda defers the database query, so a cache hit never calls GetList or
                    // touches the repository.
                    return GetList();
                });
        }
        /// <summary>
        /// Every role of the company, with no IsDelete filter; GetAll applies the filter.
        /// </summary>
        private List<MasterRole> GetList()
        {
            // ToList runs the query at once, so what the cache stores is a materialized list of
            // the company's roles.
            return _MasterRoleRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }

        /// <summary>
        /// 移除不相关权限
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="permissions"></param>
        private void RemoveCompPermissions(string serviceName, ref List<string> permissions)
        {
            // Each case mirrors a case of the grant switches by service name. List.Remove deletes
            // the first matching entry and returns false when the code is absent, so removing
            // codes that were never granted does nothing.
            switch (serviceName)
            {
                // This removes the five game groups only, not the two coupon codes that the wheel
                // block adds.
                case "微信游戏":
                    // Twenty-five codes, five per game, each removed if present.
                    permissions.Remove("marketing.center.fruit");
                    permissions.Remove("marketing.center.fruit.view");
                    permissions.Remove("marketing.center.fruit.add");
                    permissions.Remove("marketing.center.fruit.edit");
                    permissions.Remove("marketing.center.fruit.delete");

                    permissions.Remove("marketing.center.shake");
                    permissions.Remove("marketing.center.shake.view");
                    permissions.Remove("marketing.center.shake.add");
                    permissions.Remove("marketing.center.shake.edit");
                    permissions.Remove("marketing.center.shake.delete");

                    permissions.Remove("marketing.center.egg");
                    permissions.Remove("marketing.center.egg.view");
                    permissions.Remove("marketing.center.egg.add");
                    permissions.Remove("marketing.center.egg.edit");
                    permissions.Remove("marketing.center.egg.delete");

                    permissions.Remove("marketing.center.scratch");
                    permissions.Remove("marketing.center.scratch.view");
                    permissions.Remove("marketing.center.scratch.add");
                    permissions.Remove("marketing.center.scratch.edit");
                    permissions.Remove("marketing.center.scratch.delete");

                    permissions.Remove("marketing.center.wheel");
                    permissions.Remove("marketing.center.wheel.view");
                    permissions.Remove("marketing.center.wheel.add");
                    permissions.Remove("marketing.center.wheel.edit");
                    permissions.Remove("marketing.center.wheel.delete");
                    break;
                // The app reservation group and the staff schedule codes that granting adds are
                // not listed here.
                case "预约":
                    // This case removes 23 codes across the order, project, param, H5 reservation
                    // and technician groups.
                    permissions.Remove("order.center.reservation");
                    permissions.Remove("order.center.reservation.view");
                    permissions.Remove("order.center.reservation.detail");
                    permissions.Remove("reservation.manager.project");
                    permissions.Remove("reservation.manager.project.view");
                    permissions.Remove("reservation.manager.project.add");
                    permissions.Remove("reservation.manager.project.edit");
                    permissions.Remove("reservation.manager.project.delete");
                    permissions.Remove("reservation.manager.project.detail");


                    permissions.Remove("reservation.manager.param");
                    permissions.Remove("reservation.manager.param.view");
                    permissions.Remove("reservation.manager.param.save");

                    permissions.Remove("h5.cashier.order.reservation");
                    permissions.Remove("h5.cashier.order.reservation.view");
                    permissions.Remove("h5.cashier.order.reservation.detail");
                    permissions.Remove("h5.cashier.order.reservation.cancle");
                    permissions.Remove("h5.cashier.order.reservation.createorder");
                    permissions.Remove("h5.cashier.order.reservation.add");

                    permissions.Remove("reservation.manager.technician");
                    permissions.Remove("reservation.manager.technician.view");
                    permissions.Remove("reservation.manager.technician.add");
                    permissions.Remove("reservation.manager.technician.edit");
                    permissions.Remove("reservation.manager.technician.delete");

                    break;
                case "小程序商城多人拼团":
                    // Single-code removals such as this one mirror the single-code grants in the
                    // switches.
                    permissions.Remove("marketing.center.multgroup");
                    break;
                case "会员签到":
                    //活动优惠》会员签到
                    permissions.Remove("marketing.center.signin");
                    // Only the sign-in root code is removed, the one code the grant blocks add.
                    break;
                case "推荐有礼":
                    //营销中心>活动优惠》推荐有礼
                    permissions.Remove("marketing.center.activity.referer");
                    // Five referer codes, the same set the grant blocks add.
                    permissions.Remove("marketing.center.activity.referer.view");
                    permissions.Remove("marketing.center.activity.referer.add");
                    permissions.Remove("marketing.center.activity.referer.edit");
                    permissions.Remove("marketing.center.activity.referer.delete");
                    break;
                case "新人有礼":
                    // Five register codes, matching the new-member grant blocks.
                    permissions.Remove("marketing.center.activity.register");
                    permissions.Remove("marketing.center.activity.register.view");
                    permissions.Remove("marketing.center.activity.register.add");
                    permissions.Remove("marketing.center.activity.register.edit");
                    permissions.Remove("marketing.center.activity.register.delete");
                    break;
                case "充值有礼":
                    // Ten codes, the PC and app topup groups, matching the ten the grant blocks
                    // can add.
                    permissions.Remove("marketing.center.activity.topup");
                    permissions.Remove("marketing.center.activity.topup.view");
                    permissions.Remove("marketing.center.activity.topup.add");
                    permissions.Remove("marketing.center.activity.topup.edit");
                    permissions.Remove("marketing.center.activity.topup.delete");
                    permissions.Remove("app.workbench.acitvity.topup");
                    permissions.Remove("app.workbench.acitvity.topup.view");
                    permissions.Remove("app.workbench.acitvity.topup.add");
                    permissions.Remove("app.workbench.acitvity.topup.edit");
                    permissions.Remove("app.workbench.acitvity.topup.delete");
                    break;
                case "消费返利":
                    // Ten codes, app before PC, matching the consume grant blocks.
                    permissions.Remove("app.workbench.acitvity.consume");
                    permissions.Remove("app.workbench.acitvity.consume.view");
                    permissions.Remove("app.workbench.acitvity.consume.add");
                    permissions.Remove("app.workbench.acitvity.consume.edit");
                    permissions.Remove("app.workbench.acitvity.consume.delete");
                    permissions.Remove("marketing.center.activity.consume");
                    permissions.Remove("marketing.center.activity.consume.view");
                    permissions.Remove("marketing.center.activity.consume.add");
                    permissions.Remove("marketing.center.activity.consume.edit");
                    permissions.Remove("marketing.center.activity.consume.delete");
                    break;
                case "优惠券":
                    // All ten coupon codes, including the H5 and app write-off codes that the
                    // non-admin branch grants in separate checks. Each call removes a single
                    // occurrence.
                    permissions.Remove("marketing.center.conpon");
                    permissions.Remove("marketing.center.conpon.view");
                    permissions.Remove("marketing.center.conpon.add");
                    permissions.Remove("marketing.center.conpon.edit");
                    permissions.Remove("marketing.center.conpon.delete");
                    permissions.Remove("marketing.center.conpon.conponstatistics");
                    permissions.Remove("marketing.center.conpon.conponsend");
                    permissions.Remove("h5.cashier.conpon.writeoff");
                    permissions.Remove("app.workbench.conpon.writeoff");
                    permissions.Remove("app.workbench.conpon");
                    break;
                case "企业微信小程序":
                    // Nine codes, the same set the enterprise-chat grant blocks add.
                    permissions.Remove("marketing.center.qywechat");
                    permissions.Remove("marketing.center.qywechat.manger");
                    permissions.Remove("marketing.center.qywechat.shouquan");
                    permissions.Remove("marketing.center.qywechat.returnvisite");
                    permissions.Remove("marketing.center.qywechat.kehulist");
                    permissions.Remove("marketing.center.qywechat.addreturnvisite");
                    permissions.Remove("marketing.center.qywechat.modifyreturnvisite");
                    permissions.Remove("marketing.center.qywechat.delreturnvisite");
                    permissions.Remove("marketing.center.qywechat.tongbu");
                    break;
                case "会员标签":
                    // Five tag codes, matching the member tag grant blocks.
                    permissions.Remove("marketing.center.membertag.tag");
                    permissions.Remove("marketing.center.membertag.tag.view");
                    permissions.Remove("marketing.center.membertag.tag.add");
                    permissions.Remove("marketing.center.membertag.tag.edit");
                    permissions.Remove("marketing.center.membertag.tag.delete");
                    break;
                case "会员智能提醒":
                    // Five reminder codes, matching the grant blocks.
                    permissions.Remove("marketing.center.memremind");
                    permissions.Remove("marketing.center.memremind.view");
                    permissions.Remove("marketing.center.memremind.add");
                    permissions.Remove("marketing.center.memremind.edit");
                    permissions.Remove("marketing.center.memremind.delete");
                    break;
                // The root code is removed last; the order does not matter, because each Remove is
                // independent.
                case "礼品卡":
                    permissions.Remove("marketing.center.giftcard.open");
                    permissions.Remove("marketing.center.giftcard.close");
                    permissions.Remove("marketing.center.giftcard.export");
                    permissions.Remove("marketing.center.giftcard.section");
                    permissions.Remove("marketing.center.giftcard.delete");
                    permissions.Remove("marketing.center.giftcard.edit");
                    permissions.Remove("marketing.center.giftcard.add");
                    permissions.Remove("marketing.center.giftcard.view");
                    permissions.Remove("marketing.center.giftcard");
                    break;
                case "自助买单":
                    // Five self-pay codes, matching the grant blocks.
                    permissions.Remove("marketing.center.selfpay");
                    permissions.Remove("marketing.center.selfpay.add");
                    permissions.Remove("marketing.center.selfpay.edit");
                    permissions.Remove("marketing.center.selfpay.delete");
                    permissions.Remove("marketing.center.selfpay.qrcode");
                    break;
                case "微商城":
                    // The mall has one code to remove.
                    permissions.Remove("wechat.mall");
                    break;
                case "智能灯控":
                    // The smart light root is removed after its four actions; all five are H5
                    // codes.
                    permissions.Remove("h5.cashier.venue.smartlight.delete");
                    permissions.Remove("h5.cashier.venue.smartlight.add");
                    permissions.Remove("h5.cashier.venue.smartlight.setting");
                    permissions.Remove("h5.cashier.venue.smartlight.view");
                    permissions.Remove("h5.cashier.venue.smartlight");
                    break;
                case "加油有礼":
                    // Five oil gift codes.
                    permissions.Remove("marketing.center.activity.oil");
                    permissions.Remove("marketing.center.activity.oil.view");
                    permissions.Remove("marketing.center.activity.oil.add");
                    permissions.Remove("marketing.center.activity.oil.edit");
                    permissions.Remove("marketing.center.activity.oil.delete");
                    break;
                case "会员裂变":
                    // The three fission codes: root, view and save.
                    permissions.Remove("marketing.center.memberfission");
                    permissions.Remove("marketing.center.memberfission.view");
                    permissions.Remove("marketing.center.memberfission.save");
                    break;
                case "自动提成":
                    // One commission code.
                    permissions.Remove("staff.automaticcommission");
                    break;
                case "刷卡限制":
                    // One card-limit code.
                    permissions.Remove("oils.membershipcard.limit");
                    break;
                case "赠品管理":
                    // Seven giveaway codes, export and import included.
                    permissions.Remove("goods.giveaway.manage");
                    permissions.Remove("goods.giveaway.manage.view");
                    permissions.Remove("goods.giveaway.manage.add");
                    permissions.Remove("goods.giveaway.manage.edit");
                    permissions.Remove("goods.giveaway.manage.delete");
                    permissions.Remove("goods.giveaway.manage.export");
                    permissions.Remove("goods.giveaway.manage.import");
                    break;
                case "油品改价":
                    // All ten price-change codes, both sub-groups plus manage and log.
                    permissions.Remove("oils.pricechange.manage");
                    permissions.Remove("oils.pricechange.timelimit");
                    permissions.Remove("oils.pricechange.timelimit.add");
                    permissions.Remove("oils.pricechange.timelimit.edit");
                    permissions.Remove("oils.pricechange.timelimit.delete");
                    permissions.Remove("oils.pricechange.timing");
                    permissions.Remove("oils.pricechange.timing.add");
                    permissions.Remove("oils.pricechange.timing.edit");
                    permissions.Remove("oils.pricechange.timing.delete");
                    permissions.Remove("oils.pricechange.log");
                    break;
                case "优惠券转赠":
                    //转赠功能和优惠券是2个业务概念，有优惠券不代表有转赠
                    permissions.Remove("marketing.center.conpon.conpongiven");
                    break;
                case "不记名优惠券":
                    // One code for anonymous coupons.
                    permissions.Remove("marketing.center.conpon.anoanymous");
                    break;
                case "油品账户":
                    // One oil account code.
                    permissions.Remove("oils.oilsaccount");
                    break;
                case "商品规格":
                    // Six codes: goods.goodsflavor and the five-code goods.manager.goodsflavor
                    // group.
                    permissions.Remove("goods.goodsflavor");
                    permissions.Remove("goods.manager.goodsflavor");
                    permissions.Remove("goods.manager.goodsflavor.view");
                    permissions.Remove("goods.manager.goodsflavor.add");
                    permissions.Remove("goods.manager.goodsflavor.edit");
                    permissions.Remove("goods.manager.goodsflavor.delete");
                    break;
                // Both dining services share the kitchen and order codes, so those are taken out
                // only when neither the ordinary nor the room code is left in the list.
                case "普通点餐":
                case "房台点餐":
                    // Example: when ordinary dining has expired and room dining is live with its
                    // room code in the list, the eleven ordinary and scan codes go, the room code
                    // stays, and the check below keeps the shared kitchen and order codes.
                    if (serviceName.Equals("普通点餐"))
                    {
                        permissions.Remove("restaurant.consume.shop.restaurantordinary");
                        permissions.Remove("pc.consume.shop.restaurant.scan");
                        permissions.Remove("pc.consume.shop.restaurant.scan.qrcode");
                        permissions.Remove("pc.consume.shop.restaurant.scan.addqrcode");
                        permissions.Remove("pc.consume.shop.restaurant.scan.deleteqrcode");
                        permissions.Remove("pc.consume.shop.restaurant.scan.seting");
                        permissions.Remove("app.consume.shop.restaurant.scan");
                        permissions.Remove("app.consume.shop.restaurant.scan.qrcode");
                        permissions.Remove("app.consume.shop.restaurant.scan.addqrcode");
                        permissions.Remove("app.consume.shop.restaurant.scan.deleteqrcode");
                        permissions.Remove("app.consume.shop.restaurant.scan.seting");
                    }
                    // For room dining only the single room code is its own; everything else it
                    // grants is shared.
                    if (serviceName.Equals("房台点餐"))
                    {
                        permissions.Remove("restaurant.consume.shop.restaurantroom");
                    }
                    // This check runs after the service's own code has been removed. If the other
                    // dining service still grants its code, the shared codes stay.
                    if (!permissions.Contains("restaurant.consume.shop.restaurantordinary") && !permissions.Contains("restaurant.consume.shop.restaurantroom"))
                    {
                        // Twenty-four shared codes go here: the two kitchen settings and the two
                        // eleven-code order groups.
                        permissions.Remove("shop.backkitchen.seting");
                        permissions.Remove("shop.app.backkitchen.seting");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.view");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.receiving");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.rejection");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.callno");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.eat");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.print");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.details");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.revokeorder");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.returnfood");
                        permissions.Remove("h5.cashier.order.cunsume.restaurant.unlock");
                        permissions.Remove("app.cashier.order.cunsume.restaurant");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.view");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.receiving");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.rejection");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.callno");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.eat");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.print");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.details");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.revokeorder");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.returnfood");
                        permissions.Remove("app.cashier.order.cunsume.restaurant.unlock");
                    }
                    break;
                case "赠送账户":
                    // One gift account code.
                    permissions.Remove("member.account.giveaccount");
                    break;
                case "商品多门店设置":
                    // One multi-shop goods setting code.
                    permissions.Remove("goods.manager.goodsshopsetting");
                    break;
                case "预付款":
                    //预付款是封闭式消费中一部分，禁用封闭式消费功能，就不应该显示预付款菜单
                    permissions.Remove("consumption.advancepayment");
                    break;
                case "第三方团购券":
                    //现在团购券是加盟商的一个功能，所以要指定中间这几个功能，在后台不显示菜单
                    permissions.Remove("groupbuying.manager.groupbuyingcouponotherside");
                    permissions.Remove("groupbuying.manager.shopset");
                    permissions.Remove("groupbuying.manager.shopset.view");
                    permissions.Remove("groupbuying.manager.shopset.operation");
                    permissions.Remove("groupbuying.manager.couponwriteoff");
                    permissions.Remove("groupbuying.manager.couponwriteoff.view");
                    permissions.Remove("groupbuying.manager.couponwriteoff.operation");
                    permissions.Remove("h5.cashier.groupbuyingcouponwriteoff");
                    permissions.Remove("app.cashier.groupbuyingcouponwriteoff");
                    break;
                default:
                    // Names with no case leave the list untouched.
                    break;
            }
        }
        #endregion
    }
}
