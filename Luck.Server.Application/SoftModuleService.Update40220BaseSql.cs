using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.Domain.Enums;
using Luck.Server.DTO;
using Luck.SqlSugarOrm.Core.Interfaces;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Luck.Server.Application
{
    /// <summary>
    /// Upgrade step that adds the permission rows for marketing games, reservation orders and shift
    /// scheduling. Each group is a menu row plus its child action rows, and a group is added only
    /// if no existing permission string contains its key.
    /// </summary>
    public class SoftModuleService : ServiceBase
    {
        /// <summary>
        /// Each group is guarded by its own check, so the method can run again without adding a
        /// group twice. A group is either skipped whole or inserted whole. The inserts run one
        /// command at a time with no shared transaction. If one fails part way, the rows written
        /// before it stay, and the next run sees the parent key and skips the group.
        /// </summary>
        public void Update40220BaseSql()
        {
            // Rows whose Code is "rms-tableview" are read, along with every row that has a
            // Permissions value, so rows inserted by an earlier run are seen. The Permissions values
            // are fetched once, before any insert, so rows added later in this method are not in the
            // list. Every value must be non-null, because each check below calls Contains on it.
            var permissions = Db.Queryable<SoftModule>().Where(x => x.Code == "rms-tableview" || x.Permissions != null)
                .Select(x => x.Permissions).ToList();

            // Contains matches a substring, so a row holding any string that includes this key
            // blocks the whole group. For example, "marketing.center.wheel.view" contains
            // "marketing.center.wheel". On an empty list, All returns true and the group is
            // inserted.
            if (permissions.All(x => !x.Contains("marketing.center.wheel")))
            {
                // The menu row is inserted before its children. The children point to it through
                // ParentModule, which holds this same Permissions string rather than an id.
                // Renaming the key means changing it in the guard, here, and in every child.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "marketing.center.wheel",
                    Name = "幸运大转盘",
                    ParentModule = "store",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                // The command runs at once rather than in a batch, so the parent row exists before
                // any child row is written.
                Db.Insertable(soft2).ExecuteCommand();

                // Child rows use IsMenu false and Sort 1 to 4 for view, add, edit and delete. This
                // ordering sets their position under the parent.
                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "marketing.center.wheel.view",
                    Name = "幸运大转盘-列表",
                    ParentModule = "marketing.center.wheel",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();

                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "marketing.center.wheel.add",
                    Name = "幸运大转盘-新增",
                    ParentModule = "marketing.center.wheel",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();

                SoftModule soft23 = new SoftModule()
                {
                    Permissions = "marketing.center.wheel.edit",
                    Name = "幸运大转盘-编辑",
                    ParentModule = "marketing.center.wheel",
                    State = 1,
                    Sort = 3,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft23).ExecuteCommand();

                SoftModule soft24 = new SoftModule()
                {
                    Permissions = "marketing.center.wheel.delete",
                    Name = "幸运大转盘-删除",
                    ParentModule = "marketing.center.wheel",
                    State = 1,
                    Sort = 4,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft24).ExecuteCommand();
            }

            // Same guard rule as above: any row whose string contains "marketing.center.scratch"
            // suppresses this group.
            if (permissions.All(x => !x.Contains("marketing.center.scratch")))
            {
                // Menu row under "store" with Sort 10, the same value every top-level entry here
                // uses. Its order among siblings therefore depends on something other than Sort.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "marketing.center.scratch",
                    Name = "刮刮卡",
                    ParentModule = "store",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft2).ExecuteCommand();

                // Children refer to the parent by its Permissions string. Sort runs from 1 for
                // view to 4 for delete.
                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "marketing.center.scratch.view",
                    Name = "刮刮卡-列表",
                    ParentModule = "marketing.center.scratch",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();
                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "marketing.center.scratch.add",
                    Name = "刮刮卡-新增",
                    ParentModule = "marketing.center.scratch",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();

                SoftModule soft23 = new SoftModule()
                {
                    Permissions = "marketing.center.scratch.edit",
                    Name = "刮刮卡-编辑",
                    ParentModule = "marketing.center.scratch",
                    State = 1,
                    Sort = 3,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft23).ExecuteCommand();

                SoftModule soft24 = new SoftModule()
                {
                    Permissions = "marketing.center.scratch.delete",
                    Name = "刮刮卡-删除",
                    ParentModule = "marketing.center.scratch",
                    State = 1,
                    Sort = 4,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft24).ExecuteCommand();
            }

            // Same guard rule: any string containing "marketing.center.egg" suppresses this group.
            if (permissions.All(x => !x.Contains("marketing.center.egg")))
            {
                // Menu row under "store", Sort 10, inserted before its children.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "marketing.center.egg",
                    Name = "砸金蛋",
                    ParentModule = "store",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft2).ExecuteCommand();

                // Children reference "marketing.center.egg" as ParentModule, with Sort 1 to 4.
                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "marketing.center.egg.view",
                    Name = "砸金蛋-列表",
                    ParentModule = "marketing.center.egg",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();

                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "marketing.center.egg.add",
                    Name = "砸金蛋-新增",
                    ParentModule = "marketing.center.egg",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();

                SoftModule soft23 = new SoftModule()
                {
                    Permissions = "marketing.center.egg.edit",
                    Name = "砸金蛋-编辑",
                    ParentModule = "marketing.center.egg",
                    State = 1,
                    Sort = 3,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft23).ExecuteCommand();

                SoftModule soft24 = new SoftModule()
                {
                    Permissions = "marketing.center.egg.delete",
                    Name = "砸金蛋-删除",
                    ParentModule = "marketing.center.egg",
                    State = 1,
                    Sort = 4,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft24).ExecuteCommand();
            }


            // Same guard rule: any string containing "marketing.center.shake" suppresses this
            // group.
            if (permissions.All(x => !x.Contains("marketing.center.shake")))
            {
                // Menu row under "store", Sort 10, inserted before its children.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "marketing.center.shake",
                    Name = "摇一摇",
                    ParentModule = "store",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft2).ExecuteCommand();

                // Children reference "marketing.center.shake", with Sort 1 to 4.
                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "marketing.center.shake.view",
                    Name = "摇一摇-列表",
                    ParentModule = "marketing.center.shake",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();

                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "marketing.center.shake.add",
                    Name = "摇一摇-新增",
                    ParentModule = "marketing.center.shake",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();

                SoftModule soft23 = new SoftModule()
                {
                    Permissions = "marketing.center.shake.edit",
                    Name = "摇一摇-编辑",
                    ParentModule = "marketing.center.shake",
                    State = 1,
                    Sort = 3,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft23).ExecuteCommand();

                SoftModule soft24 = new SoftModule()
                {
                    Permissions = "marketing.center.shake.delete",
                    Name = "摇一摇-删除",
                    ParentModule = "marketing.center.shake",
                    State = 1,
                    Sort = 4,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft24).ExecuteCommand();
            }

            // Same guard rule: any string containing "marketing.center.fruit" suppresses this
            // group.
            if (permissions.All(x => !x.Contains("marketing.center.fruit")))
            {
                // Menu row under "store", Sort 10, inserted before its children.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "marketing.center.fruit",
                    Name = "水果机",
                    ParentModule = "store",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft2).ExecuteCommand();

                // Children reference "marketing.center.fruit", with Sort 1 to 4.
                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "marketing.center.fruit.view",
                    Name = "水果机-列表",
                    ParentModule = "marketing.center.fruit",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();

                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "marketing.center.fruit.add",
                    Name = "水果机-新增",
                    ParentModule = "marketing.center.fruit",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();

                SoftModule soft23 = new SoftModule()
                {
                    Permissions = "marketing.center.fruit.edit",
                    Name = "水果机-编辑",
                    ParentModule = "marketing.center.fruit",
                    State = 1,
                    Sort = 3,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft23).ExecuteCommand();

                SoftModule soft24 = new SoftModule()
                {
                    Permissions = "marketing.center.fruit.delete",
                    Name = "水果机-删除",
                    ParentModule = "marketing.center.fruit",
                    State = 1,
                    Sort = 4,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft24).ExecuteCommand();
            }

            // Same guard rule for "order.center.reservation". This group has only two children,
            // view and detail, with Sort 1 and 2, and no add, edit or delete.
            if (permissions.All(x => !x.Contains("order.center.reservation")))
            {
                // Menu row under "store", Sort 10, inserted before its two children.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "order.center.reservation",
                    Name = "预约订单",
                    ParentModule = "store",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft2).ExecuteCommand();

                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "order.center.reservation.view",
                    Name = "预约订单-列表",
                    ParentModule = "order.center.reservation",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();

                // "detail" takes Sort 2 here, the slot the other groups give to "add".
                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "order.center.reservation.detail",
                    Name = "预约订单-详情",
                    ParentModule = "order.center.reservation",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();
            }

            // Same guard rule for "staff.manager.schedule.shift". Any string containing this key,
            // such as one of its own child keys, suppresses the group.
            if (permissions.All(x => !x.Contains("staff.manager.schedule.shift")))
            {
                // This menu row hangs under "work", not "store", unlike every other group in this
                // method.
                SoftModule soft2 = new SoftModule()
                {
                    Permissions = "staff.manager.schedule.shift",
                    Name = "员工排班",
                    ParentModule = "work",
                    State = 1,
                    Sort = 10,
                    IsMenu = true,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft2).ExecuteCommand();

                // Child names use a different prefix from the parent name, but ParentModule still
                // ties them to "staff.manager.schedule.shift". Sort runs from 1 to 4.
                SoftModule soft21 = new SoftModule()
                {
                    Permissions = "staff.manager.schedule.shift.view",
                    Name = "分组排班-列表",
                    ParentModule = "staff.manager.schedule.shift",
                    State = 1,
                    Sort = 1,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft21).ExecuteCommand();

                SoftModule soft22 = new SoftModule()
                {
                    Permissions = "staff.manager.schedule.shift.add",
                    Name = "分组排班-新增",
                    ParentModule = "staff.manager.schedule.shift",
                    State = 1,
                    Sort = 2,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft22).ExecuteCommand();

                SoftModule soft23 = new SoftModule()
                {
                    Permissions = "staff.manager.schedule.shift.edit",
                    Name = "分组排班-编辑",
                    ParentModule = "staff.manager.schedule.shift",
                    State = 1,
                    Sort = 3,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft23).ExecuteCommand();

                SoftModule soft24 = new SoftModule()
                {
                    Permissions = "staff.manager.schedule.shift.delete",
                    Name = "分组排班-删除",
                    ParentModule = "staff.manager.schedule.shift",
                    State = 1,
                    Sort = 4,
                    IsMenu = false,
                    OsType = OsType.WEB
                };
                Db.Insertable(soft24).ExecuteCommand();
            }
        }
    }
}
