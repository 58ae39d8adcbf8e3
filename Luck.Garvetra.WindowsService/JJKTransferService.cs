/*
 * Copies one company's data from a JJK MySQL database into an existing V8 company's MySQL
 * database, and reports the outcome as a ToResultJson. JJKToV8 first checks both companies, the
 * source connection, both admin accounts with their passwords and the V8 member configuration, and
 * returns code 009901 with a message at the first failed check. It then reads each source table
 * through a GarvetraDapperHelper and writes the mapped rows into V8 through one MySqlConnection
 * and one transaction, section by section, so an exception in any section rolls back all of them.
 * Later sections reuse lists loaded by earlier ones, and every mapped row gets the V8 company ID.
 * After the commit a transfer log is saved, and a failure there is only logged.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities.JJKData;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.WindowsService
{
    public partial class JJKTransferService
    {
        /// <summary>
        /// Returns status 1 with code 000000 only after the transaction has committed. A failed
        /// precondition returns status 0 with 009901 and a message naming the check. Any exception,
        /// whether before the transaction or inside it, is logged and returns status 0 with 009902.
        /// UserName goes only into the transfer log. The account arguments must equal the stored
        /// 'admin' account names exactly, because the admin rows are fetched by that literal and
        /// then compared with the arguments using string.Equals.
        /// </summary>
        public ToResultJson JJKToV8(string JJKCompCode, string JJKAccount, string JJKPassword, string V8CompCode, string V8Account, string V8Password, string UserName)
        {
            // flag turns true only right after tran.Commit(). Both catch blocks reset it to false,
            // and the final result is chosen from this flag alone. A committed migration whose
            // transfer log could not be saved still reports success.
            var flag = false;
            // Each section overwrites tabname before its first query. When a statement throws, the
            // rollback log then names the section that was running, for example the goods section
            // if a goods CreateTime string cannot be converted.
            var tabname = string.Empty;
            try
            {
                // A missing company, or one whose Id is zero or negative, is rejected before any
                // company database connection string is built.
                var jjkcompinfo = GetJJKCompInfo(JJKCompCode);
                if (jjkcompinfo == null || jjkcompinfo.Id <= 0)
                {
                    return new ToResultJson(0, "009901", "久久客企业信息不存在");
                }
                // A transfer log with State 1 marks a finished migration, so a second run for the
                // same source company is refused. A log that exists in any other state does not
                // block the run, and after a later successful commit that same log object is
                // updated rather than a new one created.
                var jjktranslog = GetTransferLog(jjkcompinfo.Id);
                if (jjktranslog != null && !string.IsNullOrWhiteSpace(jjktranslog.Id) && jjktranslog.State == 1)
                {
                    return new ToResultJson(0, "009901", "该久久客企业已迁移到新纳客V8");
                }
                // The source database is located per company, and a blank connection string ends
                // the call before any V8 lookup is made.
                var jjkconnstr = GetJJKSoftConnString(jjkcompinfo.Id);
                if (string.IsNullOrWhiteSpace(jjkconnstr))
                {
                    return new ToResultJson(0, "009901", "久久客企业数据库连接信息不存在");
                }
                // The V8 company is looked up by its code and must have a positive ID. That ID
                // becomes CompID on every inserted row and is also used as a key for the walk-in
                // level and card.
                var v8compinfo = GetV8CompInfo(V8CompCode);
                if (v8compinfo == null || v8compinfo.ID <= 0)
                {
                    return new ToResultJson(0, "009901", "新纳客V8企业信息不存在");
                }
                // The V8 connection string is built from the company's DBServerID together with
                // its DbInfo, which is stored encrypted and decrypted here. The same string later
                // opens the transactional connection used for all writes.
                var v8connstr = DBConnectionStrings.GetConnectionStringByMySQL(v8compinfo.DBServerID, SecureHelper.DecryptConnectionString(v8compinfo.DbInfo));
                // jjkdp is used only for reads from the source. v8dp is used only for the
                // validation reads below, and all V8 writes go through the separate
                // MySqlConnection opened further down.
                GarvetraDapperHelper jjkdp = new GarvetraDapperHelper(DatabaseType.MySql, jjkconnstr);
                GarvetraDapperHelper v8dp = new GarvetraDapperHelper(DatabaseType.MySql, v8connstr);
                // The source master shop is not copied, because the V8 company already has its
                // own. Nearly every section below compares a row's ShopID with jjkshop.Id and
                // replaces a match with v8shop.Id, so this object is read by most of the mapping
                // code.
                var jjkshop = jjkdp.Instance.Single<JJK_ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", jjkcompinfo.Id));
                // The source admin account is also left out of the copy. Its Id is the creator
                // value that later sections swap for the V8 admin's Id, and its stored hash is
                // checked against JJKPassword below.
                var jjkaccount = jjkdp.Instance.Single<JJK_MasterInfo>(string.Format("select * from tbl_master where MasterAccount='admin' and CompID={0}", jjkcompinfo.Id));
                if (jjkaccount == null || string.IsNullOrWhiteSpace(jjkaccount.Id))
                {
                    return new ToResultJson(0, "009901", "该久久客企业管理员信息不存在");
                }
                // The V8 master shop is the target for every row that pointed at the source master
                // shop.
                var v8shop = v8dp.Instance.Single<ShopInfo>(string.Format("select * from tbl_shop where IsMasterShop=1 and CompID={0}", v8compinfo.ID));
                // Across the V8 validation reads, the admin user becomes the creator of shop-level
                // rows that have no creator of their own. It also replaces the source admin as
                // creator wherever a row's creator equals jjkaccount.Id.
                var v8account = v8dp.Instance.Single<Master>(string.Format("select * from tbl_user where UserAccount='admin' and CompID={0}", v8compinfo.ID));
                // The member configuration is required because its MemberDefaultPwd is the
                // fallback password when a source member password is empty or cannot be decrypted.
                var sysmemberconfig = v8dp.Instance.Single<SysMemberConfig>(string.Format("select * from sys_member_config where CompID={0}", v8compinfo.ID));
                if (v8account == null || string.IsNullOrWhiteSpace(v8account.Id))
                {
                    return new ToResultJson(0, "009901", "该新纳客企业管理员信息不存在");
                }
                if (sysmemberconfig == null || string.IsNullOrWhiteSpace(sysmemberconfig.Id))
                {
                    return new ToResultJson(0, "009901", "该新纳客企业会员全局配置不存在");
                }
                // The supplied account name must equal the stored one exactly. The password is
                // hashed with SecureHelper.JJKMD5 and compared ordinally with the stored value, so
                // a hash that differs only in letter case also fails.
                if (!jjkaccount.MasterAccount.Equals(JJKAccount) || string.CompareOrdinal(SecureHelper.JJKMD5(JJKPassword), jjkaccount.Password) != 0)
                {
                    return new ToResultJson(0, "009901", "该久久客企业管理员账户或者密码不正确");
                }
                // The V8 side uses SecureHelper.MD5 instead of JJKMD5, so each password has to be
                // checked with its own system's hash.
                if (!v8account.UserAccount.Equals(V8Account) || string.CompareOrdinal(SecureHelper.MD5(V8Password), v8account.Password) != 0)
                {
                    return new ToResultJson(0, "009901", "该新纳客企业管理员账户或者密码不正确");
                }
                // The connection is disposed when the block ends. Every Execute below passes tran,
                // so the V8 inserts and deletes either all commit together or all roll back. Reads
                // from the source database are outside this transaction.
                using (MySqlConnection conn = new MySqlConnection(v8connstr))
                {
                    conn.Open();
                    // The transaction is started before the first section. The inner catch rolls
                    // it back, and tran.Commit() near the end is its only commit.
                    IDbTransaction tran = conn.BeginTransaction();
                    try
                    {
                        #region 迁移连锁门店信息
                        // Shops are migrated first because later sections keep branch shop IDs
                        // unchanged, and those IDs must refer to rows in the V8 shop table.
                        tabname = "连锁门店";
                        // Every shop of the source company is read, including the master shop,
                        // which the loop then skips.
                        var jjkshops = jjkdp.Instance.Get<JJK_ShopInfo>(string.Format("select * from tbl_shop where CompID={0}", jjkcompinfo.Id));
                        if (jjkshops != null && jjkshops.Any())
                        {
                            var ls_shop = new List<ShopInfo>();
                            foreach (var js in jjkshops)
                            {
                                // Only branch shops are inserted, each keeping its source Id. Rows
                                // in later sections that name a branch shop therefore need no
                                // lookup table, while the master shop is replaced by v8shop.Id.
                                // For example, a source company with one master shop and two
                                // branches adds two rows to tbl_shop.
                                if (js.IsMasterShop != 1)
                                {
                                    // The source CreateTime is a string. When it is blank the
                                    // current time is used. When it is non-blank it goes through
                                    // Convert.ToDateTime, so a value that cannot be parsed throws
                                    // here and rolls back the whole migration. MessageNumber is
                                    // converted to int in the same way.
                                    var shopmodel = new ShopInfo()
                                    {
                                        Id = js.Id,
                                        ShopName = js.ShopName,
                                        Address = js.Address,
                                        LinkMan = js.LinkMan,
                                        LinkMobile = js.LinkMobile,
                                        MessageNumber = Convert.ToInt32(js.MessageNumber),
                                        Remark = js.Remark,
                                        IsMasterShop = js.IsMasterShop,
                                        DoorPhoto = js.ShopImage,
                                        IsDelete = 0,
                                        CompID = v8compinfo.ID,
                                        ShopProvince = js.ShopProvince,
                                        ShopCity = js.ShopCity,
                                        ShopArea = js.ShopArea,
                                        CreateTime = string.IsNullOrWhiteSpace(js.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(js.CreateTime).ToLongValue(),
                                        CreateUid = ""
                                    };
                                    // Migrated shops are recorded as created by the V8 admin,
                                    // whose Id was checked to be non-blank during validation.
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        shopmodel.CreateUid = v8account.Id;
                                    }
                                    ls_shop.Add(shopmodel);
                                }
                            }
                            // The shop list is turned into insert statements, which run one by one
                            // inside the transaction. Any statement that fails, for example on a
                            // duplicate key, throws to the inner catch.
                            var sqls = SqlDbTool.GetInsertSqlArray<ShopInfo>(ls_shop, "tbl_shop");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移系统用户
                        // System users come next. The jjkmasters list loaded here is kept, and
                        // later sections search it to pick a creator for rows that belong to a
                        // branch shop.
                        tabname = "系统用户";
                        var jjkmasters = jjkdp.Instance.Get<JJK_MasterInfo>(string.Format("select * from tbl_master where CompID={0}", jjkcompinfo.Id));
                        if (jjkmasters != null)
                        {
                            var ls_master = new List<Master>();
                            foreach (var jm in jjkmasters)
                            {
                                // The source admin is not inserted, because the V8 company already
                                // has an admin and the source admin's references are remapped to
                                // it. Every other user keeps its source Id, which lets later
                                // sections use those Ids directly as creator values.
                                if (!jm.MasterAccount.Equals("admin"))
                                {
                                    // Password is copied as stored, and CanLogin is set to 1 for
                                    // every migrated user. CreateTime follows the same
                                    // blank-means-now rule as shops.
                                    Master master = new Master()
                                    {
                                        Id = jm.Id,
                                        UserName = jm.MasterName,
                                        Password = jm.Password,
                                        UserAccount = jm.MasterAccount,
                                        Mobile = jm.Mobile,
                                        Address = jm.Address,
                                        State = jm.State,
                                        Remark = jm.Remark,
                                        RoleId = jm.RoleId,
                                        IsDelete = 0,
                                        ShopID = jm.ShopID,
                                        CompID = v8compinfo.ID,
                                        CreateTime = string.IsNullOrWhiteSpace(jm.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jm.CreateTime).ToLongValue(),
                                        CreateUid = "",
                                        CanLogin = 1
                                    };
                                    // A user attached to the source master shop moves to the V8
                                    // master shop. Users of branch shops keep the branch Id that
                                    // was inserted in the shop section.
                                    if (master.ShopID == jjkshop.Id)
                                    {
                                        master.ShopID = v8shop.Id;
                                    }
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        master.CreateUid = v8account.Id;
                                    }
                                    ls_master.Add(master);
                                }
                            }
                            // Users are written to tbl_user, the same table that holds the V8
                            // admin checked during validation.
                            var sqls = SqlDbTool.GetInsertSqlArray<Master>(ls_master, "tbl_user");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移系统用户角色
                        // Roles are read without the row whose RoleName is 'admin', matching the
                        // admin account being left out above.
                        tabname = "系统用户角色";
                        var jjkmasterroles = jjkdp.Instance.Get<JJK_MasterRoleInfo>(string.Format("select * from tbl_masterrole where CompID={0} and RoleName!='admin' ", jjkcompinfo.Id));
                        if (jjkmasterroles != null)
                        {
                            var ls_masterrole = new List<MasterRole>();
                            foreach (var jmr in jjkmasterroles)
                            {
                                // Only the role Id and name are carried over. The three permission
                                // strings are set to "0" instead of being copied, and every role
                                // is tied to the V8 master shop when one with a non-blank Id
                                // exists.
                                MasterRole masterrole = new MasterRole()
                                {
                                    Id = jmr.Id,
                                    RoleName = jmr.RoleName,
                                    IsDelete = 0,
                                    CompID = v8compinfo.ID,
                                    PCPermissions = "0",
                                    ClientPermissions = "0",
                                    AppPermissions = "0",
                                    CreateUid = "",
                                    ShopID = ""
                                };
                                if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                {
                                    masterrole.CreateUid = v8account.Id;
                                }
                                if (v8shop != null && !string.IsNullOrWhiteSpace(v8shop.Id))
                                {
                                    masterrole.ShopID = v8shop.Id;
                                }
                                ls_masterrole.Add(masterrole);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<MasterRole>(ls_masterrole, "tbl_user_role");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移连锁门店员工分类
                        // Staff classes are migrated before staff, and each class keeps its Id, so
                        // the staff rows' ClassID still refer to inserted classes.
                        tabname = "连锁门店员工分类";
                        var jjkstaffclass = jjkdp.Instance.Get<JJK_StaffClassInfo>(string.Format("select * from tbl_staffclass where CompID={0}", jjkcompinfo.Id));
                        if (jjkstaffclass != null)
                        {
                            // Existing V8 staff classes for the company are deleted only when the
                            // source has at least one class. A source company with none leaves the
                            // V8 classes untouched.
                            if (jjkstaffclass.Any())
                            {
                                conn.Execute(string.Format("DELETE FROM tbl_staff_class WHERE CompID={0}", v8compinfo.ID), transaction: tran);
                            }
                            var ls_staffclass = new List<StaffClass>();
                            foreach (var jsc in jjkstaffclass)
                            {
                                // Class CreateTime is always the migration time, because no source
                                // time is read for classes.
                                var scmodel = new StaffClass()
                                {
                                    Id = jsc.Id,
                                    ClassName = jsc.ClassName,
                                    Remark = jsc.Remark,
                                    CompID = v8compinfo.ID,
                                    IsDelete = 0,
                                    CreateTime = DateTime.Now.ToLongValue(),
                                    CreateUid = ""
                                };
                                if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                {
                                    scmodel.CreateUid = v8account.Id;
                                }
                                ls_staffclass.Add(scmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<StaffClass>(ls_staffclass, "tbl_staff_class");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移连锁门店员工
                        // Staff rows keep their source Id, ClassID and IsDelete flag. IsCombo is
                        // fixed at 0.
                        tabname = "连锁门店员工";
                        var jjkstaffs = jjkdp.Instance.Get<JJK_StaffInfo>(string.Format("select * from tbl_staff where CompID={0}", jjkcompinfo.Id));
                        if (jjkstaffs != null)
                        {
                            var ls_staffs = new List<StaffInfo>();
                            foreach (var js in jjkstaffs)
                            {
                                // The creator starts as the source MasterID. It is then remapped
                                // only when it matches the source admin, because every other user
                                // was inserted with the same Id.
                                var storemodel = new StaffInfo()
                                {
                                    Id = js.Id,
                                    ClassID = js.ClassID,
                                    StaffName = js.StaffName,
                                    Mobile = js.Mobile,
                                    Address = js.Address,
                                    IsReg = js.IsReg,
                                    IsSales = js.IsSales,
                                    IsPay = js.IsPay,
                                    IsCount = js.IsCount,
                                    IsDelete = js.IsDelete,
                                    ShopID = js.ShopID,
                                    IsCombo = 0,
                                    CompID = v8compinfo.ID,
                                    CreateUid = js.MasterID
                                };
                                // Staff of the source master shop move to the V8 master shop.
                                // Branch staff keep their branch Id.
                                if (storemodel.ShopID == jjkshop.Id)
                                {
                                    storemodel.ShopID = v8shop.Id;
                                }
                                // Only the source admin's Id is replaced. For example, staff
                                // created by the admin get v8account.Id, while staff created by a
                                // branch user keep that user's Id, which now exists in tbl_user.
                                if (storemodel.CreateUid == jjkaccount.Id)
                                {
                                    storemodel.CreateUid = v8account.Id;
                                }
                                ls_staffs.Add(storemodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<StaffInfo>(ls_staffs, "tbl_staff");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移连锁门店员工提成记录
                        // Commission logs keep their source Id and references to staff, class,
                        // goods and level. Shop and creator are remapped with the same two checks
                        // used for staff.
                        tabname = "连锁门店员工提成记录";
                        var jjkstafflogs = jjkdp.Instance.Get<JJK_StaffLogInfo>(string.Format("select * from tbl_stafflog where CompID={0}", jjkcompinfo.Id));
                        if (jjkstafflogs != null)
                        {
                            var ls_stafflogs = new List<StaffCommissionLog>();
                            foreach (var jsl in jjkstafflogs)
                            {
                                // CreateTime here is converted directly, with no blank fallback,
                                // so an empty source time throws and rolls back the migration.
                                var logmodel = new StaffCommissionLog()
                                {
                                    Id = jsl.Id,
                                    StaffID = jsl.StaffID,
                                    ClassID = jsl.ClassID,
                                    StaffType = jsl.StaffType,
                                    OrderCode = jsl.OrderCode,
                                    Remark = jsl.Remark,
                                    CreateUid = jsl.MasterID,
                                    CreateTime = Convert.ToDateTime(jsl.CreateTime).ToLongValue(),
                                    CompID = v8compinfo.ID,
                                    ShopID = jsl.ShopID,
                                    Point = jsl.Point,
                                    GoodsID = jsl.GoodsID,
                                    LevelID = jsl.LevelID,
                                    Money = jsl.Money,
                                    Other = jsl.Other,
                                    Project = jsl.Project
                                };
                                if (logmodel.ShopID == jjkshop.Id)
                                {
                                    logmodel.ShopID = v8shop.Id;
                                }
                                if (logmodel.CreateUid == jjkaccount.Id)
                                {
                                    logmodel.CreateUid = v8account.Id;
                                }
                                ls_stafflogs.Add(logmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<StaffCommissionLog>(ls_stafflogs, "tbl_staff_commission_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移连锁门店员工提成方案
                        // Commission plans keep their Id and all rule fields. The source
                        // GoodsClass field becomes GoodsClassID.
                        tabname = "连锁门店员工提成方案";
                        var jjkcommissions = jjkdp.Instance.Get<JJK_CommissionPlanInfo>(string.Format("select * from tbl_commissionplan where CompID={0}", jjkcompinfo.Id));
                        if (jjkcommissions != null)
                        {
                            var ls_commmissions = new List<StaffCommissionPlan>();
                            foreach (var jc in jjkcommissions)
                            {
                                var commissionmodel = new StaffCommissionPlan
                                {
                                    Id = jc.Id,
                                    ComissionModel = jc.ComissionModel,
                                    GoodsID = jc.GoodsID,
                                    ShopID = jc.ShopID,
                                    StaffClassID = jc.StaffClassID,
                                    MemLevelID = jc.MemLevelID,
                                    Money = jc.Money,
                                    Point = jc.Point,
                                    Other = jc.Other,
                                    MoneyUnit = jc.MoneyUnit,
                                    PointUnit = jc.PointUnit,
                                    OtherUnit = jc.OtherUnit,
                                    Project = jc.Project,
                                    ProjectUnit = jc.ProjectUnit,
                                    ComissionType = jc.ComissionType,
                                    Remark = jc.Remark,
                                    CompID = v8compinfo.ID,
                                    GoodsClassID = jc.GoodsClass,
                                    IsDelete = 0,
                                    CreateUid = ""
                                };
                                // Plans of the source master shop go to the V8 master shop and are
                                // credited to the V8 admin. A plan of a branch shop is credited to
                                // the first source user, taken from jjkmasters, whose ShopID
                                // equals that branch. If the branch has no user, CreateUid stays
                                // empty.
                                if (commissionmodel.ShopID == jjkshop.Id)
                                {
                                    commissionmodel.ShopID = v8shop.Id;
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        commissionmodel.CreateUid = v8account.Id;
                                    }
                                }
                                else
                                {
                                    // jjkmasters is the list loaded in the user section, and list
                                    // order decides which user is picked when a shop has several.
                                    var tempjjkmaster = jjkmasters.Where(p => p.ShopID == commissionmodel.ShopID).ToList();
                                    if (tempjjkmaster != null && tempjjkmaster.Any())
                                    {
                                        commissionmodel.CreateUid = tempjjkmaster[0].Id;
                                    }
                                }
                                ls_commmissions.Add(commissionmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<StaffCommissionPlan>(ls_commmissions, "tbl_staff_commission_plan");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移会员等级
                        // Member levels are read without the level whose LevelName equals the
                        // walk-in literal, so only named levels are copied from the source.
                        tabname = "会员等级";
                        var jjkmemlevels = jjkdp.Instance.Get<JJK_MemLevelInfo>(string.Format("select * from tbl_memlevel where CompID={0} AND LevelName<>'{1}'", jjkcompinfo.Id, "散客"));
                        if (jjkmemlevels != null)
                        {
                            // When the source has levels, the V8 company's existing levels are
                            // removed, except the level whose ID equals the company ID. That level
                            // is the one the '0000' card is pointed at in the member section. The
                            // company ID is formatted into both the CompID and ID conditions.
                            if (jjkmemlevels.Any())
                            {
                                conn.Execute(string.Format("DELETE FROM tbl_member_level WHERE CompID={0} and ID!='{0}'", v8compinfo.ID), transaction: tran);
                            }
                            // isdefault records whether any source level is already marked as
                            // default. If none is, the loop below promotes exactly one level.
                            bool isdefault = jjkmemlevels.Where(p => p.IsDefault == 1).Any();
                            var ls_memlevels = new List<MemberLevel>();
                            var ls_memlevelupgrades = new List<MemberLevelUpgrade>();
                            #region 迁移会员等级
                            foreach (var jm in jjkmemlevels)
                            {
                                // decimal.TryParse overwrites disPer even when it fails, setting
                                // it to 0, so the starting value of 1 does not survive by itself.
                                // A zero result, from either a failed parse or a literal 0,
                                // becomes 1. For example "0.85" gives 0.85, while "" or "abc"
                                // gives 1.
                                decimal disPer = 1M;
                                decimal.TryParse(jm.DiscountPercent, out disPer);
                                if (disPer == 0.00M)
                                {
                                    disPer = 1M;
                                }
                                // Level Ids are kept because member cards and upgrade rules refer
                                // to them. ClassDiscountRules starts empty, and PointPercent is
                                // converted with Convert.ToDecimal, so a non-numeric source value
                                // throws.
                                var memlevelmodel = new MemberLevel()
                                {
                                    Id = jm.Id,
                                    LevelName = jm.LevelName,
                                    StartValue = jm.StartValue,
                                    PointPercent = Convert.ToDecimal(jm.PointPercent),
                                    PointInfo = jm.PointInfo,
                                    DiscountPercent = disPer,
                                    ClassDiscountRules = string.Empty,
                                    StartCount = jm.StartCount,
                                    TimeCardQty = jm.TimeCardQty,
                                    Remark = jm.Remark,
                                    SaleMoney = jm.SaleMoney,
                                    TopUpRules = jm.TopUpRules,
                                    FixedAmount = jm.FixedAmount,
                                    IsDefault = jm.IsDefault,
                                    IsDelete = jm.IsDelete,
                                    CompID = v8compinfo.ID,
                                    CreateUid = ""
                                };
                                // The first level reached while no default exists becomes the
                                // default. For example, with levels A and B both having IsDefault
                                // 0, A gets IsDefault 1 and B keeps 0. Because the query already
                                // excludes the walk-in name, the name check here does not exclude
                                // any further rows.
                                if (!isdefault && jm.LevelName != "散客")
                                {
                                    memlevelmodel.IsDefault = 1;
                                    isdefault = true;
                                }
                                if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                {
                                    memlevelmodel.CreateUid = v8account.Id;
                                }
                                ls_memlevels.Add(memlevelmodel);
                                //会员等级升级设置
                                var memlevelupgrademodel = new MemberLevelUpgrade()
                                {
                                    Id = IdWorker.Current.nextId(false),
                                    LevelID = jm.Id,
                                    UpLevelID = jm.UpLevelID,
                                    IsConditionAnd = 1,
                                    IsTotalPoint = 0,
                                    IsAutoDown = jm.UpLevelDown,
                                    CompID = v8compinfo.ID,
                                    CreateUid = ""
                                };
                                // UpLevelType chooses which threshold is enabled, and UpLevelNum
                                // fills the matching value. For example, type 2 with UpLevelNum
                                // 1000 sets IsTotalPay 1 and TotalPayValue 1000. A type other than
                                // 1, 2 or 3 leaves every threshold flag unset.
                                if (jm.UpLevelType == 1)//累计积分和升级
                                {
                                    memlevelupgrademodel.IsPoint = 1;
                                    memlevelupgrademodel.PointValue = jm.UpLevelNum;
                                }
                                else if (jm.UpLevelType == 2)//累计付款金额
                                {
                                    memlevelupgrademodel.IsTotalPay = 1;
                                    memlevelupgrademodel.TotalPayValue = jm.UpLevelNum;
                                }
                                else if (jm.UpLevelType == 3)//累计充值金额
                                {
                                    memlevelupgrademodel.IsTotalBuy = 1;
                                    memlevelupgrademodel.TotalBuyValue = jm.UpLevelNum;
                                }
                                if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                {
                                    memlevelupgrademodel.CreateUid = v8account.Id;
                                }
                                ls_memlevelupgrades.Add(memlevelupgrademodel);
                            }
                            // Levels are inserted before their upgrade rules, and both run inside
                            // the same transaction.
                            var sqls = SqlDbTool.GetInsertSqlArray<MemberLevel>(ls_memlevels, "tbl_member_level");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<MemberLevelUpgrade>(ls_memlevelupgrades, "tbl_member_level_upgrade");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            #endregion
                        }
                        #endregion

                        #region 迁移会员信息
                        tabname = "会员信息";
                        // Member cards and count cards are loaded together. The count cards are
                        // used here to compute each member's remaining count, and again in the
                        // count card section further down.
                        var memcardlist = jjkdp.Instance.Get<JJK_MemCard>(string.Format("select * from tbl_memcard where CompID={0} ", jjkcompinfo.Id));
                        var jjkmemcards = jjkdp.Instance.Get<JJK_CardByCountInfo>(string.Format("select * from tbl_cardbycount where CompID={0}", jjkcompinfo.Id));
                        if (memcardlist != null)
                        {
                            if (memcardlist.Any())
                            {
                                // When the source has members, the V8 card whose Id equals the
                                // company ID and whose CardID is '0000' is deleted. This keeps the
                                // source '0000' card, which is re-keyed to that same Id below,
                                // from colliding with it.
                                conn.Execute(string.Format("DELETE FROM tbl_member_card WHERE CompID={0} and Id='{0}' and CardID='0000'", v8compinfo.ID), transaction: tran);
                            }
                            var ls_memcards = new List<MemCard>();
                            var ls_memaccounts = new List<MemberAccount>();
                            #region 会员信息
                            foreach (var item in memcardlist)
                            {
                                // Member cards keep their source Id, so the count cards, logs and
                                // addresses that reference members by Id stay linked.
                                var memcardModel = new MemCard()
                                {
                                    Id = item.Id,
                                    CardID = item.CardID,
                                    CardName = item.CardName,
                                    Mobile = item.Mobile
                                };
                                // The '0000' card is given the company ID as both its Id and
                                // LevelID, matching the V8 rows that the level and card deletes
                                // above leave in place, and its mobile number is cleared. Every
                                // other card keeps its source Level.
                                if (item.CardID == "0000")
                                {
                                    memcardModel.Id = v8compinfo.ID.ToString();
                                    memcardModel.LevelID = v8compinfo.ID.ToString();
                                    memcardModel.Mobile = "";
                                }
                                else
                                {
                                    memcardModel.LevelID = item.Level;
                                }
                                memcardModel.ShopID = item.ShopID;
                                // The source password is decrypted and then hashed with MD5 for
                                // V8. If decryption returns blank text or throws, the company's
                                // MemberDefaultPwd is hashed instead, so every migrated member
                                // ends up with a hashed password.
                                string passWord = string.Empty;
                                try
                                {
                                    passWord = SecureHelper.Decrypt(item.PassWord);
                                    if (string.IsNullOrWhiteSpace(passWord))
                                    {
                                        passWord = sysmemberconfig.MemberDefaultPwd;
                                    }
                                }
                                catch
                                {
                                    passWord = sysmemberconfig.MemberDefaultPwd;
                                }
                                memcardModel.PassWord = SecureHelper.MD5(passWord);
                                // Sex goes through Convert.ToInt32. A value that cannot be
                                // converted throws and rolls back the migration.
                                memcardModel.Sex = Convert.ToInt32(item.Sex);
                                memcardModel.IdentityCode = item.IdentityCode;
                                memcardModel.BirthdayType = item.BirthdayType;
                                memcardModel.BirthdayYear = item.BirthdayYear;
                                memcardModel.BirthdayMonth = item.BirthdayMonth;
                                memcardModel.BirthdayDay = item.BirthdayDay;
                                // A birth year of 1900 is treated as no birthday, so year, month
                                // and day are all reset to 0.
                                if (item.BirthdayYear == 1900)
                                {
                                    memcardModel.BirthdayYear = 0;
                                    memcardModel.BirthdayMonth = 0;
                                    memcardModel.BirthdayDay = 0;
                                }
                                memcardModel.State = item.State;
                                // A blank expiry date becomes 0. Otherwise the date string is
                                // converted to the long form used throughout V8 rows.
                                memcardModel.PassDate = string.IsNullOrWhiteSpace(item.PassDate) ? 0 : Convert.ToDateTime(item.PassDate).ToLongValue();
                                memcardModel.Referer = item.Referer;
                                memcardModel.RefererCardID = item.RefererCardID;
                                memcardModel.RefererName = item.RefererName;
                                memcardModel.ExtTree = item.ExtTree;
                                memcardModel.Staff = item.Staff;
                                memcardModel.StaffName = item.StaffName;
                                memcardModel.Address = item.Address;
                                memcardModel.Avatar = item.Avatar;
                                memcardModel.Remark = item.Remark;
                                memcardModel.CompID = v8compinfo.ID;
                                memcardModel.CardMoney = item.CardMoney;
                                memcardModel.PlateNumber = item.PlateNumber;
                                // A blank RegSource becomes 0, and any other value must convert to
                                // an int.
                                memcardModel.RegSource = string.IsNullOrWhiteSpace(item.RegSource) ? 0 : Convert.ToInt32(item.RegSource);
                                memcardModel.OutCardID = item.OutCardID;
                                memcardModel.WeChatCode = item.WeChatCode;
                                memcardModel.IsDelete = item.IsDelete;
                                memcardModel.CreateUid = item.MasterID;
                                memcardModel.CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue();
                                memcardModel.IsDelete = item.IsDelete;
                                // Shop and creator are remapped only after all fields are copied,
                                // using the same master-shop and admin checks as the other
                                // sections.
                                if (memcardModel.ShopID == jjkshop.Id)
                                {
                                    memcardModel.ShopID = v8shop.Id;
                                }
                                if (memcardModel.CreateUid == jjkaccount.Id)
                                {
                                    memcardModel.CreateUid = v8account.Id;
                                }
                                ls_memcards.Add(memcardModel);
                                // Each member card produces one account row with a fresh IdWorker
                                // Id. MemID is the source card Id, and the balances and totals are
                                // copied directly.
                                var memaccountmodel = new MemberAccount()
                                {
                                    Id = IdWorker.Current.nextId(false),
                                    MemID = item.Id,
                                    Money = item.Money,
                                    Point = item.Point,
                                    TotalPay = item.TotalPay,
                                    TotalPoint = item.TotalPoint,
                                    TotalBuy = item.TotalBuy,
                                    TotalCount = item.TotalCount
                                };
                                // LastBuy is set only when the source has a value. Otherwise the
                                // property keeps its default.
                                if (!string.IsNullOrWhiteSpace(item.LastBuy))
                                {
                                    memaccountmodel.LastBuy = Convert.ToDateTime(item.LastBuy).ToLongValue();
                                }
                                memaccountmodel.CompID = v8compinfo.ID;
                                memaccountmodel.RemainingCount = 0;
                                // RemainingCount is the sum of Number over the member's count
                                // cards, or 0 when there are none. For example, two count cards
                                // with Number 3 and 5 give 8.
                                if (jjkmemcards != null && jjkmemcards.Any())
                                {
                                    memaccountmodel.RemainingCount = jjkmemcards.Where(p => p.MemID == item.Id).Sum(p => p.Number);
                                }
                                ls_memaccounts.Add(memaccountmodel);
                            }
                            // Cards are inserted before accounts, and both use the lists built in
                            // the loop above.
                            var sqls = SqlDbTool.GetInsertSqlArray<MemCard>(ls_memcards, "tbl_member_card");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<MemberAccount>(ls_memaccounts, "tbl_member_account");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            #endregion
                        }
                        #endregion

                        #region 迁移会员余额变动记录
                        tabname = "会员余额变动记录";
                        var jjkmoneylog = (List<JJK_MoneyLogInfo>)null;
                        if (jjkmoneylog != null)
                        {
                            // Each balance change becomes a V8 money log with a fresh IdWorker Id.
                            // ChangeType is taken from the source PointType field, and shop and
                            // creator are remapped as elsewhere.
                            var ls_moneylogs = new List<MoneyLog>();
                            foreach (var jml in jjkmoneylog)
                            {
                                var logmodel = new MoneyLog()
                                {
                                    Id = IdWorker.Current.nextId(false),
                                    BillCode = jml.BillCode,
                                    MemID = jml.MemID,
                                    StartMoney = jml.StartMoney,
                                    ChangeMoney = jml.ChangeMoney,
                                    EndMoney = jml.EndMoney,
                                    ChangeType = jml.PointType,
                                    ChangeInfo = jml.ChangeInfo,
                                    CreateUid = jml.MasterID,
                                    CreateTime = string.IsNullOrWhiteSpace(jml.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jml.CreateTime).ToLongValue(),
                                    ShopID = jml.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (logmodel.ShopID == jjkshop.Id)
                                {
                                    logmodel.ShopID = v8shop.Id;
                                }
                                if (logmodel.CreateUid == jjkaccount.Id)
                                {
                                    logmodel.CreateUid = v8account.Id;
                                }
                                ls_moneylogs.Add(logmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<MoneyLog>(ls_moneylogs, "tbl_member_money_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移会员积分变动记录
                        tabname = "会员积分变动记录";
                        var jjkpointlog = (List<JJK_PointLogInfo>)null;
                        if (jjkpointlog != null)
                        {
                            // Point logs keep their source Id and their start, change and end
                            // values. Shop and creator are remapped with the same checks.
                            var ls_pointlogs = new List<PointLog>();
                            foreach (var jpl in jjkpointlog)
                            {
                                var logmodel = new PointLog()
                                {
                                    Id = jpl.Id,
                                    BillCode = jpl.BillCode,
                                    MemID = jpl.MemID,
                                    StartPoint = jpl.StartPoint,
                                    ChangePoint = jpl.ChangePoint,
                                    EndPoint = jpl.EndPoint,
                                    PointType = jpl.PointType,
                                    ChangeInfo = jpl.ChangeInfo,
                                    CreateUid = jpl.MasterID,
                                    CreateTime = string.IsNullOrWhiteSpace(jpl.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jpl.CreateTime).ToLongValue(),
                                    ShopID = jpl.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (logmodel.ShopID == jjkshop.Id)
                                {
                                    logmodel.ShopID = v8shop.Id;
                                }
                                if (logmodel.CreateUid == jjkaccount.Id)
                                {
                                    logmodel.CreateUid = v8account.Id;
                                }
                                ls_pointlogs.Add(logmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<PointLog>(ls_pointlogs, "tbl_member_point_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移会员计次卡项目
                        // Count cards reuse the list loaded in the member section, so they are not
                        // read from the source a second time.
                        tabname = "会员计次卡项目";
                        if (jjkmemcards != null)
                        {
                            var ls_memcards = new List<MemberCountCard>();
                            foreach (var item in jjkmemcards)
                            {
                                // ItemPrice is the average price per use, with a zero-use guard.
                                // For example, TotalMoney 100 over TotalNum 4 gives 25, and
                                // TotalNum 0 gives 0 instead of a division by zero.
                                var mempassdatecardmodel = new MemberCountCard()
                                {
                                    Id = item.Id,
                                    BillCode = item.BillCode,
                                    MemID = item.MemID,
                                    GoodsID = item.GoodsID,
                                    GoodsCode = item.GoodsCode,
                                    GoodsName = item.GoodsName,
                                    TotalNum = item.TotalNum,
                                    TotalMoney = item.TotalMoney,
                                    ItemPrice = item.TotalNum == 0 ? 0 : item.TotalMoney / item.TotalNum,
                                    Number = item.Number,
                                    ShopID = item.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                // A card with no positive EffectiveDays never expires, which is
                                // stored as PassDate 0. Otherwise it expires EffectiveDays after
                                // its CreateTime. For example, a card created on day D with 30
                                // effective days expires on D plus 30.
                                if (item.EffectiveDays <= 0)
                                {
                                    mempassdatecardmodel.PassDate = 0;
                                }
                                else
                                {
                                    mempassdatecardmodel.PassDate = Convert.ToDateTime(item.CreateTime).AddDays(item.EffectiveDays).ToLongValue();
                                }
                                if (mempassdatecardmodel.ShopID == jjkshop.Id)
                                {
                                    mempassdatecardmodel.ShopID = v8shop.Id;
                                }
                                ls_memcards.Add(mempassdatecardmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<MemberCountCard>(ls_memcards, "tbl_member_count_card");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移会员延期记录
                        tabname = "会员延期记录";
                        // Delay logs keep their Id. The source CardID becomes MemID, and PassDate,
                        // DelayTime and CreatTime are converted to the long time form.
                        var jjkdelaylog = jjkdp.Instance.Get<JJK_MemDelayLogInfo>(string.Format("select * from tbl_memdelaylog where CompID={0}", jjkcompinfo.Id));
                        if (jjkdelaylog != null)
                        {
                            var ls_delaylogs = new List<MemberDelayLog>();
                            foreach (var jdl in jjkdelaylog)
                            {
                                // PassDate and DelayTime are converted without a blank fallback.
                                // MoneyType goes through Convert.ToInt32, so unparsable values
                                // throw and roll back.
                                var delaylogmodel = new MemberDelayLog()
                                {
                                    Id = jdl.Id,
                                    MemID = jdl.CardID,
                                    PassDate = Convert.ToDateTime(jdl.PassDate).ToLongValue(),
                                    DelayTime = Convert.ToDateTime(jdl.DelayTime).ToLongValue(),
                                    CreateTime = string.IsNullOrWhiteSpace(jdl.CreatTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jdl.CreatTime).ToLongValue(),
                                    Remark = jdl.Remark,
                                    MoneyType = Convert.ToInt32(jdl.MoneyType),
                                    Money = jdl.Money,
                                    CreateUid = jdl.MasterID,
                                    ShopID = jdl.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (delaylogmodel.ShopID == jjkshop.Id)
                                {
                                    delaylogmodel.ShopID = v8shop.Id;
                                }
                                if (delaylogmodel.CreateUid == jjkaccount.Id)
                                {
                                    delaylogmodel.CreateUid = v8account.Id;
                                }
                                ls_delaylogs.Add(delaylogmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<MemberDelayLog>(ls_delaylogs, "tbl_member_delay_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移商品分类
                        // Goods classes replace the V8 company's existing classes whenever the
                        // source has any, because the goods inserted next refer to these class
                        // Ids.
                        tabname = "商品分类";
                        var jjkgoodscalss = jjkdp.Instance.Get<JJK_GoodsClassInfo>(string.Format("select * from tbl_goodsclass where CompID={0}", jjkcompinfo.Id));
                        if (jjkgoodscalss != null)
                        {
                            if (jjkgoodscalss.Any())
                            {
                                conn.Execute(string.Format("DELETE FROM tbl_goods_class WHERE CompID={0}", v8compinfo.ID), transaction: tran);
                            }
                            var ls_goodsclass = new List<GoodsClass>();
                            foreach (var jgc in jjkgoodscalss)
                            {
                                // A blank ParentID becomes "0", which marks a top-level class.
                                // ParentList is copied unchanged.
                                var gcmodel = new GoodsClass()
                                {
                                    Id = jgc.Id,
                                    ClassName = jgc.ClassName,
                                    ParentID = string.IsNullOrWhiteSpace(jgc.ParentID) ? "0" : jgc.ParentID,
                                    ParentList = jgc.ParentList,
                                    ShopID = jgc.ShopID,
                                    IsDelete = 0,
                                    CompID = v8compinfo.ID,
                                    CreateTime = string.IsNullOrWhiteSpace(jgc.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jgc.CreateTime).ToLongValue(),
                                    CreateUid = ""
                                };
                                // A class of the source master shop is credited to the V8 admin. A
                                // class of a branch shop is credited to the first source user of
                                // that shop from jjkmasters, or to nobody when that shop has no
                                // user.
                                if (gcmodel.ShopID == jjkshop.Id)
                                {
                                    gcmodel.ShopID = v8shop.Id;
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        gcmodel.CreateUid = v8account.Id;
                                    }
                                }
                                else
                                {
                                    var tempjjkmaster = jjkmasters.Where(p => p.ShopID == gcmodel.ShopID).ToList();
                                    if (tempjjkmaster != null && tempjjkmaster.Any())
                                    {
                                        gcmodel.CreateUid = tempjjkmaster[0].Id;
                                    }
                                }
                                ls_goodsclass.Add(gcmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<GoodsClass>(ls_goodsclass, "tbl_goods_class");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移商品
                        tabname = "商品列表";
                        // Goods with GoodsType 3 are excluded. The jjkgoodss list loaded here is
                        // reused by the combo, count-recharge detail and gift detail sections, so
                        // goods outside it cannot be matched there.
                        var jjkgoodss = jjkdp.Instance.Get<JJK_GoodsInfo>(string.Format("select * from tbl_goods where CompID={0} and GoodsType!=3 ", jjkcompinfo.Id));
                        if (jjkgoodss != null)
                        {
                            var ls_goods = new List<GoodsInfo>();
                            var ls_goodss = new List<GoodsSecondaryCode>();
                            var ls_goodstock = new List<GoodsStock>();
                            foreach (var jgs in jjkgoodss)
                            {
                                var gcmodel = new GoodsInfo()
                                {
                                    Id = jgs.Id,
                                    GoodsCode = jgs.GoodsCode,
                                    GoodsName = jgs.GoodsName.Replace("'", "’"),
                                    NameCode = jgs.NameCode,
                                    GoodsClass = jgs.GoodsClass,
                                    GoodsType = jgs.GoodsType,
                                    Price = jgs.Price,
                                    XPrice = jgs.XPrice,
                                    Images = jgs.Images,
                                    IsPoint = jgs.IsPoint,
                                    PointType = jgs.PointType,
                                    MinDiscount = jgs.MinDiscount,
                                    IsDiscount = jgs.IsDiscount,
                                    Remark = jgs.Remark,
                                    IsGift = jgs.IsGift,
                                    ExchangePoint = jgs.ExchangePoint,
                                    ShopID = jgs.ShopID,
                                    MeasureUnit = string.IsNullOrWhiteSpace(jgs.MeasureUnit) ? "个" : jgs.MeasureUnit,
                                    Specials = jgs.Specials,
                                    IsShelf = jgs.IsStop == 0 ? 1 : 0,
                                    IsDelete = jgs.IsDelete,
                                    IsWeighable = jgs.IsWeigh,
                                    SpecsType = 0,
                                    SpecsList = string.Empty,
                                    SpecsName = string.Empty,
                                    CompID = v8compinfo.ID,
                                    CreateUid = jgs.MasterID
                                };
                                // The source CreateTime may be either a date string or an already
                                // numeric value. Text containing "-" is parsed as a date, and
                                // other text is parsed as a long as it stands. For example,
                                // "12345" is stored as 12345, and blank text becomes the current
                                // time.
                                if (!string.IsNullOrWhiteSpace(jgs.CreateTime))
                                {
                                    if (jgs.CreateTime.IndexOf("-") > -1)
                                    {
                                        gcmodel.CreateTime = Convert.ToDateTime(jgs.CreateTime).ToLongValue();
                                    }
                                    else
                                    {
                                        gcmodel.CreateTime = long.Parse(jgs.CreateTime);
                                    }
                                }
                                else
                                {
                                    gcmodel.CreateTime = DateTime.Now.ToLongValue();
                                }
                                if (gcmodel.ShopID == jjkshop.Id)
                                {
                                    gcmodel.ShopID = v8shop.Id;
                                }
                                if (gcmodel.CreateUid == jjkaccount.Id)
                                {
                                    gcmodel.CreateUid = v8account.Id;
                                }
                                ls_goods.Add(gcmodel);
                                // Each of the three optional secondary codes that is not blank
                                // becomes its own row with a fresh Id, linked to the goods Id. A
                                // goods item therefore has zero to three secondary code rows.
                                if (!string.IsNullOrWhiteSpace(jgs.SecondCode1))
                                {
                                    ls_goodss.Add(new GoodsSecondaryCode
                                    {
                                        Id = IdWorker.Current.nextId(false),
                                        GoodsId = gcmodel.Id,
                                        SecondaryCode = jgs.SecondCode1,
                                        CompID = v8compinfo.ID
                                    });
                                }
                                if (!string.IsNullOrWhiteSpace(jgs.SecondCode2))
                                {
                                    ls_goodss.Add(new GoodsSecondaryCode
                                    {
                                        Id = IdWorker.Current.nextId(false),
                                        GoodsId = gcmodel.Id,
                                        SecondaryCode = jgs.SecondCode2,
                                        CompID = v8compinfo.ID
                                    });
                                }
                                if (!string.IsNullOrWhiteSpace(jgs.SecondCode3))
                                {
                                    ls_goodss.Add(new GoodsSecondaryCode
                                    {
                                        Id = IdWorker.Current.nextId(false),
                                        GoodsId = gcmodel.Id,
                                        SecondaryCode = jgs.SecondCode3,
                                        CompID = v8compinfo.ID
                                    });
                                }
                                // Goods that have GoodsType 1 and IsGift 1 also get a stock row
                                // built from GiftStockNum. The average price is the goods Price,
                                // and the row has a fresh IdWorker Id.
                                if (jgs.GoodsType == 1 && jgs.IsGift == 1)
                                {
                                    var goodstock = new GoodsStock()
                                    {
                                        Id = IdWorker.Current.nextId(false),
                                        GoodsID = jgs.Id,
                                        GoodsCode = jgs.GoodsCode,
                                        GoodsName = jgs.GoodsName,
                                        StockNum = jgs.GiftStockNum,
                                        AveragePrice = jgs.Price,
                                        ShopID = jgs.ShopID,
                                        CompID = v8compinfo.ID,
                                        CreateTime = DateTime.Now.ToLongValue(),
                                        CreateUid = ""
                                    };
                                    // The gift stock creator follows the same shop-based rule as
                                    // classes. The branch lookup uses gcmodel.ShopID, which for
                                    // branch goods equals the source ShopID because only
                                    // master-shop Ids were replaced.
                                    if (goodstock.ShopID == jjkshop.Id)
                                    {
                                        goodstock.ShopID = v8shop.Id;
                                        if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                        {
                                            goodstock.CreateUid = v8account.Id;
                                        }
                                    }
                                    else
                                    {
                                        var tempjjkmaster = jjkmasters.Where(p => p.ShopID == gcmodel.ShopID).ToList();
                                        if (tempjjkmaster != null && tempjjkmaster.Any())
                                        {
                                            goodstock.CreateUid = tempjjkmaster[0].Id;
                                        }
                                    }
                                    ls_goodstock.Add(goodstock);
                                }
                            }
                            // Goods rows go in first, then the secondary codes and gift stock rows
                            // that reference them by GoodsId or GoodsID.
                            var sqls = SqlDbTool.GetInsertSqlArray<GoodsInfo>(ls_goods, "tbl_goods");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<GoodsSecondaryCode>(ls_goodss, "tbl_goods_secondarycode");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<GoodsStock>(ls_goodstock, "tbl_goods_stock");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移商品库存
                        // Stock rows keep their source Id and go into the same tbl_goods_stock
                        // table as the gift stock rows, which received fresh IdWorker Ids above.
                        tabname = "商品库存";
                        var jjkgoodsstocks = jjkdp.Instance.Get<JJK_GoodsStockInfo>(string.Format("select * from tbl_goodsstock where CompID={0}", jjkcompinfo.Id));
                        if (jjkgoodsstocks != null)
                        {
                            var ls_goodsstocks = new List<GoodsStock>();
                            foreach (var jgs in jjkgoodsstocks)
                            {
                                // Stock CreateTime is the migration time. The creator follows the
                                // shop-based rule: the V8 admin for the master shop, otherwise the
                                // first source user of that branch.
                                var stockmodel = new GoodsStock()
                                {
                                    Id = jgs.Id,
                                    GoodsID = jgs.GoodsID,
                                    GoodsCode = jgs.GoodsCode,
                                    GoodsName = jgs.GoodsName.Replace("'", "’"),
                                    StockNum = jgs.StockNum,
                                    AveragePrice = jgs.AveragePrice,
                                    ShopID = jgs.ShopID,
                                    CompID = v8compinfo.ID,
                                    CreateTime = DateTime.Now.ToLongValue(),
                                    CreateUid = ""
                                };
                                if (stockmodel.ShopID == jjkshop.Id)
                                {
                                    stockmodel.ShopID = v8shop.Id;
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        stockmodel.CreateUid = v8account.Id;
                                    }
                                }
                                else
                                {
                                    var tempjjkmaster = jjkmasters.Where(p => p.ShopID == stockmodel.ShopID).ToList();
                                    if (tempjjkmaster != null && tempjjkmaster.Any())
                                    {
                                        stockmodel.CreateUid = tempjjkmaster[0].Id;
                                    }
                                }
                                ls_goodsstocks.Add(stockmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<GoodsStock>(ls_goodsstocks, "tbl_goods_stock");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移套餐商品
                        // Combos are always stored with ComboType 1 and the current time as
                        // CreateTime. The raw ComboDetail JSON is kept on the combo and is also
                        // expanded into detail rows.
                        tabname = "套餐商品";
                        var jjkcombos = jjkdp.Instance.Get<JJK_GoodsComboInfo>(string.Format("select * from tbl_goodscombo where CompID={0}", jjkcompinfo.Id));
                        if (jjkcombos != null)
                        {
                            var ls_combos = new List<ComboInfo>();
                            var ls_combodetails = new List<ComboGoodsDetail>();
                            foreach (var jgc in jjkcombos)
                            {
                                var combomodel = new ComboInfo()
                                {
                                    Id = jgc.Id,
                                    ComboCode = jgc.ComboCode,
                                    ComboName = jgc.ComboName.Replace("'", "’"),
                                    Number = jgc.Number,
                                    Price = jgc.Price,
                                    IsPoint = jgc.IsPoint,
                                    PointType = jgc.PointType,
                                    IsDiscount = jgc.IsDiscount,
                                    MinDiscount = jgc.MinDiscount,
                                    ComboDetail = jgc.ComboDetail,
                                    Remark = jgc.Remark,
                                    IsDelete = jgc.IsDelete,
                                    ComboType = 1,
                                    ShopID = jgc.ShopID,
                                    CompID = v8compinfo.ID,
                                    CreateTime = DateTime.Now.ToLongValue(),
                                    CreateUid = ""
                                };
                                if (combomodel.ShopID == jjkshop.Id)
                                {
                                    combomodel.ShopID = v8shop.Id;
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        combomodel.CreateUid = v8account.Id;
                                    }
                                }
                                else
                                {
                                    var tempjjkmaster = jjkmasters.Where(p => p.ShopID == combomodel.ShopID).ToList();
                                    if (tempjjkmaster != null && tempjjkmaster.Any())
                                    {
                                        combomodel.CreateUid = tempjjkmaster[0].Id;
                                    }
                                }
                                ls_combos.Add(combomodel);
                                // ComboDetail is parsed as a JSON list whose entries each carry a
                                // goods Id and a Qty. Text that cannot be parsed as that list
                                // throws and rolls back the migration.
                                List<JJK_ComboGoodsDetail> combodetail = JsonConvert.DeserializeObject<List<JJK_ComboGoodsDetail>>(jgc.ComboDetail);
                                var combogoodsids = combodetail.Select(p => p.Id).ToArray();
                                if (jjkgoodss != null)
                                {
                                    // Only goods present in jjkgoodss, meaning goods that are not
                                    // type 3, become detail rows. A combo entry that names any
                                    // other goods gets no detail row.
                                    var jjkitemgoodss = jjkgoodss.Where(p => combogoodsids.Contains(p.Id));
                                    if (jjkitemgoodss != null)
                                    {
                                        foreach (var jt in jjkitemgoodss)
                                        {
                                            // Each matched goods item takes its Qty from the JSON
                                            // entry with the same Id. For example, an entry with
                                            // Id G and Qty 2 yields a detail row for G with Qty 2
                                            // and a fresh Id.
                                            var comboqty = combodetail.Find(p => p.Id == jt.Id);
                                            if (comboqty != null)
                                            {
                                                var item = new ComboGoodsDetail()
                                                {
                                                    Id = IdWorker.Current.nextId(false),
                                                    ComboID = jgc.Id,
                                                    GoodsID = jt.Id,
                                                    GoodsCode = jt.GoodsCode,
                                                    GoodsName = jt.GoodsName.Replace("'", "’"),
                                                    Qty = comboqty.Qty,
                                                    CompID = v8compinfo.ID,
                                                    ShopID = jt.ShopID,
                                                    GoodsType = jt.GoodsType
                                                };
                                                if (item.ShopID == jjkshop.Id)
                                                {
                                                    item.ShopID = v8shop.Id;
                                                }
                                                ls_combodetails.Add(item);
                                            }
                                        }
                                    }
                                }
                            }
                            // Combos are inserted before their detail rows, which reference them
                            // through ComboID.
                            var sqls = SqlDbTool.GetInsertSqlArray<ComboInfo>(ls_combos, "tbl_combo");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<ComboGoodsDetail>(ls_combodetails, "tbl_combo_detail");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移进销存供应商
                        // Suppliers replace the V8 company's existing suppliers when the source
                        // has any. They keep their Ids, which the inventory orders below reference
                        // through SupplierID.
                        tabname = "进销存供应商";
                        var jjksuppliers = jjkdp.Instance.Get<JJK_SupplierInfo>(string.Format("select * from tbl_supplier where CompID={0}", jjkcompinfo.Id));
                        if (jjksuppliers != null)
                        {
                            if (jjksuppliers.Any())
                            {
                                conn.Execute(string.Format("DELETE FROM tbl_supplier WHERE CompID={0}", v8compinfo.ID), transaction: tran);
                            }
                            var ls_suppliers = new List<SupplierInfo>();
                            foreach (var js in jjksuppliers)
                            {
                                // The supplier's address, contact and telephone come from fields
                                // with a Supplier prefix. The creator follows the shop-based rule
                                // used for classes.
                                var gsmodel = new SupplierInfo()
                                {
                                    Id = js.Id,
                                    Name = js.Name,
                                    Address = js.SupplierAddress,
                                    Link = js.SupplierLink,
                                    Telephone = js.SupplierTelephone,
                                    Remark = js.Remark,
                                    IsDelete = js.IsDelete,
                                    CreateTime = string.IsNullOrWhiteSpace(js.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(js.CreateTime).ToLongValue(),
                                    ShopID = js.ShopID,
                                    CompID = v8compinfo.ID,
                                    CreateUid = ""
                                };
                                if (gsmodel.ShopID == jjkshop.Id)
                                {
                                    gsmodel.ShopID = v8shop.Id;
                                    if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                    {
                                        gsmodel.CreateUid = v8account.Id;
                                    }
                                }
                                else
                                {
                                    var tempjjkmaster = jjkmasters.Where(p => p.ShopID == gsmodel.ShopID).ToList();
                                    if (tempjjkmaster != null && tempjjkmaster.Any())
                                    {
                                        gsmodel.CreateUid = tempjjkmaster[0].Id;
                                    }
                                }
                                ls_suppliers.Add(gsmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<SupplierInfo>(ls_suppliers, "tbl_supplier");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移进销存订单
                        // Inventory orders keep their Id and BillCode. TotalMoney comes from
                        // PurTotalMoney, and the in and out shop fields are copied without being
                        // remapped.
                        tabname = "进销存订单";
                        var jjkgoodsbillss = jjkdp.Instance.Get<JJK_GoodsBillsInfo>(string.Format("select * from tbl_goodsbills where CompID={0}", jjkcompinfo.Id));
                        if (jjkgoodsbillss != null)
                        {
                            var ls_goodsbillss = new List<InventoryOrder>();
                            foreach (var jgb in jjkgoodsbillss)
                            {
                                var gbmodel = new InventoryOrder()
                                {
                                    Id = jgb.Id,
                                    BillType = jgb.BillType,
                                    BillCode = jgb.BillCode,
                                    SupplierID = jgb.SupplierID,
                                    TotalMoney = jgb.PurTotalMoney,
                                    Number = jgb.Number,
                                    OutShop = jgb.OutShop,
                                    InShop = jgb.InShop,
                                    CreateUid = jgb.MasterID,
                                    CreateTime = string.IsNullOrWhiteSpace(jgb.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jgb.CreateTime).ToLongValue(),
                                    Remark = jgb.Remark,
                                    ShopID = jgb.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (gbmodel.ShopID == jjkshop.Id)
                                {
                                    gbmodel.ShopID = v8shop.Id;
                                }
                                if (gbmodel.CreateUid == jjkaccount.Id)
                                {
                                    gbmodel.CreateUid = v8account.Id;
                                }
                                ls_goodsbillss.Add(gbmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<InventoryOrder>(ls_goodsbillss, "tbl_inventory_order");
                            foreach (var sql in sqls)
                            {
                                try
                                {
                                    conn.Execute(sql, transaction: tran);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }
                        }
                        #endregion

                        #region 迁移进销存订单详情
                        tabname = "进销存订单详情";
                        // Inventory order details link to their orders only through BillCode, not
                        // through an order Id. Their shop is remapped, and their goods name gets
                        // the apostrophe replacement.
                        var jjkgoodsbillslists = jjkdp.Instance.Get<JJK_GoodsStockListInfo>(string.Format("select * from tbl_goodsstocklist where CompID={0}", jjkcompinfo.Id));
                        if (jjkgoodsbillslists != null)
                        {
                            var ls_goodsbillslists = new List<InventoryOrderDetail>();
                            foreach (var jgb in jjkgoodsbillslists)
                            {
                                var gbmodel = new InventoryOrderDetail()
                                {
                                    Id = jgb.Id,
                                    ManType = jgb.ManType,
                                    BillCode = jgb.BillCode,
                                    BatchCode = jgb.BatchCode,
                                    GoodsID = jgb.GoodsID,
                                    GoodsCode = jgb.GoodsCode,
                                    GoodsName = jgb.GoodsName.Replace("'", "’"),
                                    Number = jgb.Number,
                                    GoodsPrice = jgb.GoodsPrice,
                                    CreateTime = string.IsNullOrWhiteSpace(jgb.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jgb.CreateTime).ToLongValue(),
                                    Remark = jgb.Remark,
                                    ShopID = jgb.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (gbmodel.ShopID == jjkshop.Id)
                                {
                                    gbmodel.ShopID = v8shop.Id;
                                }
                                ls_goodsbillslists.Add(gbmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<InventoryOrderDetail>(ls_goodsbillslists, "tbl_inventory_order_detail");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移会员充次订单
                        tabname = "会员充次订单";
                        var jjkpaycountlog = (List<JJK_PayCountLogInfo>)null;
                        var jjkpaycountlists = (List<JJK_PayCountListInfo>)null;
                        if (jjkpaycountlog != null)
                        {
                            // Each count-recharge order yields one order row and between zero and
                            // ten payment rows, depending on which payment amounts are positive
                            // and whether the order was revoked.
                            var ls_countlogs = new List<RechargeCountOrder>();
                            var ls_payments = new List<OrderPayment>();
                            foreach (var item in jjkpaycountlog)
                            {
                                decimal usepoint = 0M;
                                decimal tempNum = 0M;
                                decimal tempusepoint = 0M;
                                decimal tempuseAmount = 0M;
                                // CurrentPoint snapshots the member's point balance for the order.
                                // The point log with the same BillCode supplies both the used
                                // points, from ChangePoint, and the balance, from EndPoint.
                                // Without such a log, the balance comes from the most recent point
                                // log whose CreateTime is at or before the order's CreateTime.
                                if (jjkpointlog != null)
                                {
                                    var _pointlog = jjkpointlog.Find(p => p.BillCode == item.BillCode);
                                    if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                    {
                                        usepoint = _pointlog.ChangePoint;
                                        tempusepoint = _pointlog.EndPoint;
                                    }
                                    else if (jjkpointlog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                    {
                                        _pointlog = jjkpointlog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                        if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                        {
                                            tempusepoint = _pointlog.EndPoint;
                                        }
                                    }
                                }
                                // The money balance is chosen the same way. The EndMoney of the
                                // log sharing the BillCode is used, or else the EndMoney of the
                                // latest log that is not after the order.
                                if (jjkmoneylog != null)
                                {
                                    var _moneylog = jjkmoneylog.Find(p => p.BillCode == item.BillCode);
                                    if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                    {
                                        tempuseAmount = _moneylog.EndMoney;
                                    }
                                    else if (jjkmoneylog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                    {
                                        _moneylog = jjkmoneylog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                        if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                        {
                                            tempuseAmount = _moneylog.EndMoney;
                                        }
                                    }
                                }
                                // TotalCount is the sum of Qty over the order's detail rows that
                                // share its BillCode. For example, lines with Qty 3 and 2 give 5.
                                if (jjkpaycountlists != null)
                                {
                                    var payCountList = jjkpaycountlists.Where(p => p.BillCode == item.BillCode);
                                    if (payCountList != null)
                                    {
                                        tempNum = payCountList.Sum(p => p.Qty);
                                    }
                                }
                                // DiscountMoney is set to TotalMoney, so no discount is recorded.
                                // TotalPoint is the used points found above, and a blank
                                // RevokeTime becomes 0.
                                var rechargecountorder = new RechargeCountOrder()
                                {
                                    Id = item.Id,
                                    BillCode = item.BillCode,
                                    MemID = item.MemID,
                                    TotalNum = item.TotalNum,
                                    TotalMoney = item.TotalMoney,
                                    DiscountMoney = item.TotalMoney,
                                    TotalPoint = usepoint,
                                    Profit = item.Profit,
                                    Remark = item.Remark,
                                    RevokeState = item.RevokeState,
                                    RevokeUid = item.RevokeMaserID,
                                    RevokeTime = string.IsNullOrWhiteSpace(item.RevokeTime) ? 0 : Convert.ToDateTime(item.RevokeTime).ToLongValue(),
                                    RevokeRemark = item.RevokeRemark,
                                    Source = 0,
                                    CreateUid = item.MasterID,
                                    CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue(),
                                    CurrentMoney = tempuseAmount,
                                    CurrentPoint = tempusepoint,
                                    TotalCount = tempNum,
                                    ShopID = item.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (rechargecountorder.ShopID == jjkshop.Id)
                                {
                                    rechargecountorder.ShopID = v8shop.Id;
                                }
                                if (rechargecountorder.CreateUid == jjkaccount.Id)
                                {
                                    rechargecountorder.CreateUid = v8account.Id;
                                }
                                ls_countlogs.Add(rechargecountorder);
                                // The base payment carries the fields shared by every payment row
                                // of this order. OrderType is the literal 12, and shop and creator
                                // are remapped here once. Each payment type then reuses or
                                // deep-copies it.
                                var orderpaymentmodel = new OrderPayment();
                                orderpaymentmodel.OrderType = 12;
                                orderpaymentmodel.OrderID = item.Id;
                                orderpaymentmodel.CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue();
                                orderpaymentmodel.ShopID = item.ShopID;
                                orderpaymentmodel.CompID = v8compinfo.ID;
                                orderpaymentmodel.CreateUid = item.MasterID;
                                orderpaymentmodel.MemID = item.MemID;
                                if (orderpaymentmodel.ShopID == jjkshop.Id)
                                {
                                    orderpaymentmodel.ShopID = v8shop.Id;
                                }
                                if (orderpaymentmodel.CreateUid == jjkaccount.Id)
                                {
                                    orderpaymentmodel.CreateUid = v8account.Id;
                                }
                                // Stored-value payments use code "002". For a revoked order, two
                                // rows are written: the amount with OrderStatus 0, and its
                                // negative with OrderStatus 1, so they net to zero. For example,
                                // PayMoney 50 gives +50 and -50. The base object itself becomes
                                // the first row.
                                if (item.PayMoney > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        orderpaymentmodel.Id = IdWorker.Current.nextId(false);
                                        orderpaymentmodel.OrderStatus = 0;
                                        orderpaymentmodel.PaymentCode = "002";
                                        orderpaymentmodel.PayAmount = item.PayMoney;
                                        ls_payments.Add(orderpaymentmodel);
                                        // DeepCopyByReflect gives each extra row its own object.
                                        // Without the copy, changing Id, status or amount would
                                        // also change rows already added to ls_payments.
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = "002";
                                        reversemodel.PayAmount = item.PayMoney * -1;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        orderpaymentmodel.Id = IdWorker.Current.nextId(false);
                                        orderpaymentmodel.OrderStatus = 0;
                                        orderpaymentmodel.PaymentCode = "002";
                                        orderpaymentmodel.PayAmount = item.PayMoney;
                                        ls_payments.Add(orderpaymentmodel);
                                    }
                                }
                                // Cash uses code "001", with the same positive and negative pair
                                // for revoked orders. The copies come from the base object, which
                                // may already carry the stored-value row's Id, status, code and
                                // amount, but each of those fields is reassigned on every copy.
                                if (item.PayCash > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        var expendmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        expendmodel.Id = IdWorker.Current.nextId(false);
                                        expendmodel.OrderStatus = 0;
                                        expendmodel.PaymentCode = "001";
                                        expendmodel.PayAmount = item.PayCash;
                                        ls_payments.Add(expendmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = "001";
                                        reversemodel.PayAmount = item.PayCash * -1;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        var expendmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        expendmodel.Id = IdWorker.Current.nextId(false);
                                        expendmodel.OrderStatus = 0;
                                        expendmodel.PaymentCode = "001";
                                        expendmodel.PayAmount = item.PayCash;
                                        ls_payments.Add(expendmodel);
                                    }
                                }
                                // Card payments from PayUnion use code "004" and follow the same
                                // single-row or revoked-pair pattern.
                                if (item.PayUnion > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        var unionPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        unionPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        unionPaymentmodel.OrderStatus = 0;
                                        unionPaymentmodel.PaymentCode = "004";
                                        unionPaymentmodel.PayAmount = item.PayUnion;
                                        ls_payments.Add(unionPaymentmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = "004";
                                        reversemodel.PayAmount = item.PayUnion * -1;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        var expendmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        expendmodel.Id = IdWorker.Current.nextId(false);
                                        expendmodel.OrderStatus = 0;
                                        expendmodel.PaymentCode = "004";
                                        expendmodel.PayAmount = item.PayUnion;
                                        ls_payments.Add(expendmodel);
                                    }
                                }
                                // Point payments use code "003". PayContent holds the number of
                                // points spent, taken from PayPointNum, on both the positive and
                                // negative rows.
                                if (item.PayPoint > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        var payPointPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        payPointPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        payPointPaymentmodel.OrderStatus = 0;
                                        payPointPaymentmodel.PaymentCode = "003";
                                        payPointPaymentmodel.PayAmount = item.PayPoint;
                                        payPointPaymentmodel.PayContent = item.PayPointNum.ToString();
                                        ls_payments.Add(payPointPaymentmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = "003";
                                        reversemodel.PayAmount = item.PayPoint * -1;
                                        reversemodel.PayContent = item.PayPointNum.ToString();
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        var payPointPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        payPointPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        payPointPaymentmodel.OrderStatus = 0;
                                        payPointPaymentmodel.PaymentCode = "003";
                                        payPointPaymentmodel.PayAmount = item.PayPoint;
                                        payPointPaymentmodel.PayContent = item.PayPointNum.ToString();
                                        ls_payments.Add(payPointPaymentmodel);
                                    }
                                }
                                // PayOther is coded by PayType: "001" becomes "020", "002" becomes
                                // "010", and any other type leaves the code empty. FlowNo is kept
                                // in PayContent.
                                if (item.PayOther > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        var payOtherPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        payOtherPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        payOtherPaymentmodel.OrderStatus = 0;
                                        payOtherPaymentmodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                        payOtherPaymentmodel.PayAmount = item.PayOther;
                                        payOtherPaymentmodel.PayContent = item.FlowNo;
                                        ls_payments.Add(payOtherPaymentmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                        reversemodel.PayAmount = item.PayOther * -1;
                                        reversemodel.PayContent = item.FlowNo;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        var payOtherPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        payOtherPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        payOtherPaymentmodel.OrderStatus = 0;
                                        payOtherPaymentmodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                        payOtherPaymentmodel.PayAmount = item.PayOther;
                                        payOtherPaymentmodel.PayContent = item.FlowNo;
                                        ls_payments.Add(payOtherPaymentmodel);
                                    }
                                }
                            }
                            // Orders and their payments are inserted in that order, with the
                            // payments referencing orders through OrderID.
                            var sqls = SqlDbTool.GetInsertSqlArray<RechargeCountOrder>(ls_countlogs, "tbl_recharge_count_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<OrderPayment>(ls_payments, "tbl_order_payment");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 会员充次订单详情
                        tabname = "会员充次订单详情";
                        // Each count-recharge line is linked to its order through BillCode. A line
                        // with no matching order is skipped, and the rest look up their goods in
                        // jjkgoodss and their member's level through the order's MemID.
                        if (jjkpaycountlists != null)
                        {
                            var ls_rcDetails = new List<RechargeCountDetail>();
                            foreach (var item in jjkpaycountlists)
                            {
                                var _jjkpaycountlog = jjkpaycountlog.Find(p => p.BillCode == item.BillCode);
                                if (_jjkpaycountlog != null)
                                {
                                    var _jjkgoodsinfo = jjkgoodss.Find(p => p.Id == item.GoodsID);
                                    var _jjkmemlevel = jjkmemlevels.Find(p => p.Id == memcardlist.Find(m => m.Id == _jjkpaycountlog.MemID).Level);
                                    var rcmodel = new RechargeCountDetail()
                                    {
                                        Id = item.Id,
                                        OrderID = _jjkpaycountlog.Id,
                                        BillCode = item.BillCode,
                                        IsCombo = 0,
                                        GoodsID = item.GoodsID,
                                        GoodsCode = item.GoodsCode,
                                        GoodsName = item.GoodsName,
                                        TotalMoney = item.TotalMoney,
                                        Staff = item.Staff,
                                        IsPoint = _jjkgoodsinfo.IsPoint,
                                        PurchasePrice = _jjkgoodsinfo.XPrice,
                                        DiscountPrice = item.Price,
                                        Number = item.Qty,
                                        CompID = v8compinfo.ID
                                    };
                                    // Line expiry follows the count card rule: no positive
                                    // EffectiveDays stores 0, and otherwise the expiry is
                                    // CreateTime plus EffectiveDays.
                                    if (item.EffectiveDays <= 0)
                                    {
                                        rcmodel.PassDate = 0;
                                    }
                                    else
                                    {
                                        rcmodel.PassDate = Convert.ToDateTime(item.CreateTime).AddDays(item.EffectiveDays).ToLongValue();
                                    }
                                    // Profit is the margin per unit times quantity. For example,
                                    // DiscountPrice 30, PurchasePrice 20 and Number 2 give (30 -
                                    // 20) * 2 = 20.
                                    rcmodel.Profit = (rcmodel.DiscountPrice - rcmodel.PurchasePrice) * rcmodel.Number;
                                    // A goods PointType of 0 means points follow the member
                                    // level's PointPercent. Any other PointType is used directly
                                    // as a fixed Point value, and then the percentage is 0.
                                    if (_jjkgoodsinfo.PointType == 0M)
                                    {
                                        rcmodel.PointPercent = Convert.ToDecimal(_jjkmemlevel.PointPercent);
                                        rcmodel.Point = 0M;
                                    }
                                    else
                                    {
                                        rcmodel.PointPercent = 0M;
                                        rcmodel.Point = _jjkgoodsinfo.PointType;
                                    }
                                    ls_rcDetails.Add(rcmodel);
                                }
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<RechargeCountDetail>(ls_rcDetails, "tbl_recharge_count_detail");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移消费订单
                        tabname = "消费订单";
                        var jjkorderlog = (List<JJK_OrderLogInfo>)null;
                        var jjkorderlists = (List<JJK_OrderDetailInfo>)null;
                        // Consumption orders with a blank BillCode are skipped, both here and for
                        // their detail lines, because details find their order only by this code.
                        if (jjkorderlog != null)
                        {
                            var ls_orderlogs = new List<OrderLog>();
                            var ls_payments = new List<OrderPayment>();
                            var ls_wxmallorderreceivingwaies = new List<WxMallOrderReceivingWay>();
                            foreach (var item in jjkorderlog)
                            {
                                if (!string.IsNullOrWhiteSpace(item.BillCode))
                                {
                                    // TotalNum counts the detail lines whose OrderCode matches
                                    // this order, not their quantities. For example, three lines
                                    // with any quantities give 3.
                                    int tempNum = jjkorderlists.Where(p => p.OrderCode == item.BillCode).Count();
                                    decimal usepoint = 0M;
                                    decimal useAmount = 0M;
                                    // Unlike the count-recharge section, CurrentPoint here is the
                                    // EndPoint of the matching or latest earlier point log. No
                                    // used-points figure is taken.
                                    if (jjkpointlog != null)
                                    {
                                        var _pointlog = jjkpointlog.Find(p => p.BillCode == item.BillCode);
                                        if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                        {
                                            usepoint = _pointlog.EndPoint;
                                        }
                                        else if (jjkpointlog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                        {
                                            _pointlog = jjkpointlog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                            if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                            {
                                                usepoint = _pointlog.EndPoint;
                                            }
                                        }
                                    }
                                    if (jjkmoneylog != null)
                                    {
                                        var _moneylog = jjkmoneylog.Find(p => p.BillCode == item.BillCode);
                                        if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                        {
                                            useAmount = _moneylog.EndMoney;
                                        }
                                        else if (jjkmoneylog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                        {
                                            _moneylog = jjkmoneylog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                            if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                            {
                                                useAmount = _moneylog.EndMoney;
                                            }
                                        }
                                    }
                                    // WriteOffStatus comes from IsVerification, LogisticsWay from
                                    // Distribution, Postage from Freight and CouponAmount from
                                    // VolumeMoney. LastStatus starts equal to Status.
                                    var orderlogmodel = new OrderLog()
                                    {
                                        Id = item.Id,
                                        BillCode = item.BillCode,
                                        IsResting = item.IsResting,
                                        OrderType = item.OrderType,
                                        HandCode = item.HandCode,
                                        MemID = item.MemID,
                                        TotalNum = tempNum,
                                        TotalMoney = item.TotalMoney,
                                        DiscountMoney = item.DiscountMoney,
                                        TotalPoint = item.TotalPoint,
                                        Profit = item.Profit,
                                        Remark = item.Remark,
                                        RevokeState = item.RevokeState,
                                        RevokeUid = item.RevokeMaserID,
                                        RevokeTime = string.IsNullOrWhiteSpace(item.RevokeTime) ? 0 : Convert.ToDateTime(item.RevokeTime).ToLongValue(),
                                        RevokeRemark = item.RevokeRemark,
                                        Source = item.OrderSource,
                                        Status = item.Status,
                                        WriteOffStatus = item.IsVerification,
                                        LogisticsWay = item.Distribution,
                                        Postage = item.Freight,
                                        LastStatus = item.Status,
                                        CreateUid = item.MasterID,
                                        CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue(),
                                        CurrentMoney = useAmount,
                                        CurrentPoint = usepoint,
                                        CouponAmount = item.VolumeMoney,
                                        ShopID = item.ShopID,
                                        CompID = v8compinfo.ID
                                    };
                                    if (orderlogmodel.ShopID == jjkshop.Id)
                                    {
                                        orderlogmodel.ShopID = v8shop.Id;
                                    }
                                    if (orderlogmodel.CreateUid == jjkaccount.Id)
                                    {
                                        orderlogmodel.CreateUid = v8account.Id;
                                    }
                                    ls_orderlogs.Add(orderlogmodel);
                                    // Payment rows are produced only for orders with IsResting
                                    // equal to 1. Other orders are still inserted, but without
                                    // payments.
                                    if (item.IsResting == 1)
                                    {
                                        var orderpaymentmodel = new OrderPayment();
                                        orderpaymentmodel.OrderType = item.OrderType;
                                        orderpaymentmodel.OrderID = item.Id;
                                        orderpaymentmodel.CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue();
                                        orderpaymentmodel.ShopID = item.ShopID;
                                        orderpaymentmodel.CompID = v8compinfo.ID;
                                        orderpaymentmodel.CreateUid = item.MasterID;
                                        orderpaymentmodel.MemID = item.MemID;
                                        if (orderpaymentmodel.ShopID == jjkshop.Id)
                                        {
                                            orderpaymentmodel.ShopID = v8shop.Id;
                                        }
                                        if (orderpaymentmodel.CreateUid == jjkaccount.Id)
                                        {
                                            orderpaymentmodel.CreateUid = v8account.Id;
                                        }
                                        if (item.PayMoney > 0M)
                                        {
                                            // An order with OrderType 3 gets only the negative row
                                            // with OrderStatus 1. A revoked order gets a positive
                                            // row and a negative row. Any other order gets a
                                            // single positive row. The same three-way rule repeats
                                            // for each payment type below.
                                            if (item.OrderType == 3)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 1;
                                                reversemodel.PaymentCode = "002";
                                                reversemodel.PayAmount = item.PayMoney * -1;
                                                ls_payments.Add(reversemodel);
                                            }
                                            else if (item.RevokeState == 1)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "002";
                                                reversemodel.PayAmount = item.PayMoney;
                                                ls_payments.Add(reversemodel);
                                                var _reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                _reversemodel.Id = IdWorker.Current.nextId(false);
                                                _reversemodel.OrderStatus = 1;
                                                _reversemodel.PaymentCode = "002";
                                                _reversemodel.PayAmount = item.PayMoney * -1;
                                                ls_payments.Add(_reversemodel);
                                            }
                                            else
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "002";
                                                reversemodel.PayAmount = item.PayMoney;
                                                ls_payments.Add(reversemodel);
                                            }
                                        }
                                        // Cash again uses code "001", with the same OrderType 3,
                                        // revoked and normal branches as the stored-value payment.
                                        if (item.PayCash > 0M)
                                        {
                                            if (item.OrderType == 3)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 1;
                                                reversemodel.PaymentCode = "001";
                                                reversemodel.PayAmount = item.PayCash * -1;
                                                ls_payments.Add(reversemodel);
                                            }
                                            else if (item.RevokeState == 1)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "001";
                                                reversemodel.PayAmount = item.PayCash;
                                                ls_payments.Add(reversemodel);
                                                var _reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                _reversemodel.Id = IdWorker.Current.nextId(false);
                                                _reversemodel.OrderStatus = 1;
                                                _reversemodel.PaymentCode = "001";
                                                _reversemodel.PayAmount = item.PayCash * -1;
                                                ls_payments.Add(_reversemodel);
                                            }
                                            else
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "001";
                                                reversemodel.PayAmount = item.PayCash;
                                                ls_payments.Add(reversemodel);
                                            }
                                        }
                                        // Card payments use code "004" under the same three
                                        // branches.
                                        if (item.PayUnion > 0M)
                                        {
                                            if (item.OrderType == 3)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 1;
                                                reversemodel.PaymentCode = "004";
                                                reversemodel.PayAmount = item.PayUnion * -1;
                                                ls_payments.Add(reversemodel);
                                            }
                                            else if (item.RevokeState == 1)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "004";
                                                reversemodel.PayAmount = item.PayUnion;
                                                ls_payments.Add(reversemodel);
                                                var _reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                _reversemodel.Id = IdWorker.Current.nextId(false);
                                                _reversemodel.OrderStatus = 1;
                                                _reversemodel.PaymentCode = "004";
                                                _reversemodel.PayAmount = item.PayUnion * -1;
                                                ls_payments.Add(_reversemodel);
                                            }
                                            else
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "004";
                                                reversemodel.PayAmount = item.PayUnion;
                                                ls_payments.Add(reversemodel);
                                            }
                                        }
                                        // Point payments use code "003" and store PayPointNum in
                                        // PayContent on every row they produce.
                                        if (item.PayPoint > 0M)
                                        {
                                            if (item.OrderType == 3)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 1;
                                                reversemodel.PaymentCode = "003";
                                                reversemodel.PayAmount = item.PayPoint * -1;
                                                reversemodel.PayContent = item.PayPointNum.ToString();
                                                ls_payments.Add(reversemodel);
                                            }
                                            else if (item.RevokeState == 1)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "003";
                                                reversemodel.PayAmount = item.PayPoint;
                                                reversemodel.PayContent = item.PayPointNum.ToString();
                                                ls_payments.Add(reversemodel);
                                                var _reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                _reversemodel.Id = IdWorker.Current.nextId(false);
                                                _reversemodel.OrderStatus = 1;
                                                _reversemodel.PaymentCode = "003";
                                                _reversemodel.PayAmount = item.PayPoint * -1;
                                                _reversemodel.PayContent = item.PayPointNum.ToString();
                                                ls_payments.Add(_reversemodel);
                                            }
                                            else
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = "003";
                                                reversemodel.PayAmount = item.PayPoint;
                                                reversemodel.PayContent = item.PayPointNum.ToString();
                                                ls_payments.Add(reversemodel);
                                            }
                                        }
                                        // Other payments map PayType "001" to "020" and "002" to
                                        // "010", leave any other type blank, and keep FlowNo in
                                        // PayContent.
                                        if (item.PayOther > 0M)
                                        {
                                            if (item.OrderType == 3)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 1;
                                                reversemodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                                reversemodel.PayAmount = item.PayOther * -1;
                                                reversemodel.PayContent = item.FlowNo;
                                                ls_payments.Add(reversemodel);
                                            }
                                            else if (item.RevokeState == 1)
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                                reversemodel.PayAmount = item.PayOther;
                                                reversemodel.PayContent = item.FlowNo;
                                                ls_payments.Add(reversemodel);
                                                var _reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                _reversemodel.Id = IdWorker.Current.nextId(false);
                                                _reversemodel.OrderStatus = 1;
                                                _reversemodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                                _reversemodel.PayAmount = item.PayOther * -1;
                                                _reversemodel.PayContent = item.FlowNo;
                                                ls_payments.Add(_reversemodel);
                                            }
                                            else
                                            {
                                                var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                                reversemodel.Id = IdWorker.Current.nextId(false);
                                                reversemodel.OrderStatus = 0;
                                                reversemodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                                reversemodel.PayAmount = item.PayOther;
                                                reversemodel.PayContent = item.FlowNo;
                                                ls_payments.Add(reversemodel);
                                            }
                                        }
                                    }

                                    // Every order with a BillCode gets one receiving-way row with
                                    // a fresh Id, whether or not it was a pending order. A blank
                                    // shipment or reminder time becomes 0.
                                    var jjkwxactypemodel = new WxMallOrderReceivingWay()
                                    {
                                        Id = IdWorker.Current.nextId(false),
                                        OrderID = orderlogmodel.Id,
                                        BillCode = orderlogmodel.BillCode,
                                        ConsigneeID = item.MemAddressID,
                                        ExpressNo = item.ExpressID,
                                        ExpressName = item.ExpressName,
                                        ExpressCode = item.ExpressType,
                                        DeliveryTime = string.IsNullOrWhiteSpace(item.ShipmentsTime) ? 0 : Convert.ToDateTime(item.ShipmentsTime).ToLongValue(),
                                        DeliveryUid = "",
                                        RemindCount = item.RemindNum,
                                        RemindTime = string.IsNullOrWhiteSpace(item.RemindTime) ? 0 : Convert.ToDateTime(item.RemindTime).ToLongValue(),
                                        CompID = v8compinfo.ID,
                                        DeliveryStatus = 0
                                    };
                                    // A shipment time marks the order as delivered. The deliverer
                                    // is the V8 admin for master-shop orders, or else the first
                                    // source user of the order's shop.
                                    if (!string.IsNullOrWhiteSpace(item.ShipmentsTime))
                                    {
                                        jjkwxactypemodel.DeliveryStatus = 1;
                                        if (orderlogmodel.ShopID == jjkshop.Id)
                                        {
                                            if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                            {
                                                jjkwxactypemodel.DeliveryUid = v8account.Id;
                                            }
                                        }
                                        else
                                        {
                                            var tempjjkmaster = jjkmasters.Where(p => p.ShopID == orderlogmodel.ShopID).ToList();
                                            if (tempjjkmaster != null && tempjjkmaster.Any())
                                            {
                                                jjkwxactypemodel.DeliveryUid = tempjjkmaster[0].Id;
                                            }
                                        }
                                    }
                                    ls_wxmallorderreceivingwaies.Add(jjkwxactypemodel);
                                }
                            }
                            // Orders are inserted first, then their payments, then their receiving
                            // rows, which reference the order Id and BillCode.
                            var sqls = SqlDbTool.GetInsertSqlArray<OrderLog>(ls_orderlogs, "tbl_order_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<OrderPayment>(ls_payments, "tbl_order_payment");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<WxMallOrderReceivingWay>(ls_wxmallorderreceivingwaies, "wx_mall_order_receiving_way");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移消费订单详情
                        tabname = "消费订单详情";
                        // Each consumption detail line with a non-blank OrderCode takes its
                        // OrderID from the order found by that code in the source order list.
                        if (jjkorderlists != null)
                        {
                            var ls_olds = new List<OrderDetail>();
                            foreach (var item in jjkorderlists)
                            {
                                if (!string.IsNullOrWhiteSpace(item.OrderCode))
                                {
                                    var jjkorderlogmodel = jjkorderlog.Find(p => p.BillCode == item.OrderCode);
                                    var resOrderDetail = new OrderDetail();
                                    resOrderDetail.Id = item.Id;
                                    resOrderDetail.OrderID = jjkorderlogmodel.Id;
                                    resOrderDetail.OrderCode = item.OrderCode;
                                    resOrderDetail.GoodsType = item.GoodsType;
                                    resOrderDetail.BatchCode = item.BatchCode;
                                    resOrderDetail.GoodsID = item.GoodsID;
                                    resOrderDetail.GoodsCode = item.GoodsCode;
                                    resOrderDetail.GoodsName = item.GoodsName;
                                    resOrderDetail.PurchasePrice = item.PurchasePrice;
                                    resOrderDetail.DiscountPrice = item.DiscountPrice;
                                    resOrderDetail.Number = item.Number;
                                    resOrderDetail.RefundableQty = item.RefundableQty;
                                    resOrderDetail.TotalMoney = item.TotalMoney;
                                    resOrderDetail.IsPoint = item.IsPoint;
                                    resOrderDetail.PointPercent = item.PointPercent;
                                    resOrderDetail.Point = item.Point;
                                    resOrderDetail.Profit = item.Profit;
                                    resOrderDetail.Staff = item.Staff;
                                    resOrderDetail.WriteOffCode = item.VerificationCode;
                                    resOrderDetail.IsWriteOff = item.IsVerification;
                                    // A blank VerificationTime becomes 0. OverCount starts at 0
                                    // for every migrated line.
                                    resOrderDetail.WriteOffTime = string.IsNullOrWhiteSpace(item.VerificationTime) ? 0 : Convert.ToDateTime(item.VerificationTime).ToLongValue();
                                    resOrderDetail.OverCount = 0M;
                                    resOrderDetail.CompID = v8compinfo.ID;
                                    ls_olds.Add(resOrderDetail);
                                }
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<OrderDetail>(ls_olds, "tbl_order_detail");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移会员充值订单
                        tabname = "会员充值订单";
                        var jjkpaylog = (List<JJK_PayLogInfo>)null;
                        if (jjkpaylog != null)
                        {
                            var ls_topuplogs = new List<TopUpOrder>();
                            var ls_payments = new List<OrderPayment>();
                            // Top-up orders use the same balance snapshot rule as consumption
                            // orders, with EndPoint and EndMoney taken from the matching or latest
                            // earlier log.
                            foreach (var item in jjkpaylog)
                            {
                                decimal usepoint = 0M;
                                decimal useAmount = 0M;
                                if (jjkpointlog != null)
                                {
                                    var _pointlog = jjkpointlog.Find(p => p.BillCode == item.BillCode);
                                    if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                    {
                                        usepoint = _pointlog.EndPoint;
                                    }
                                    else if (jjkpointlog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                    {
                                        _pointlog = jjkpointlog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                        if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                        {
                                            usepoint = _pointlog.EndPoint;
                                        }
                                    }
                                }
                                if (jjkmoneylog != null)
                                {
                                    var _moneylog = jjkmoneylog.Find(p => p.BillCode == item.BillCode);
                                    if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                    {
                                        useAmount = _moneylog.EndMoney;
                                    }
                                    else if (jjkmoneylog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                    {
                                        _moneylog = jjkmoneylog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                        if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                        {
                                            useAmount = _moneylog.EndMoney;
                                        }
                                    }
                                }
                                // TotalMoney is the paid amount, RealMoney is the amount credited,
                                // and GiveMoney is the bonus between them. For example, RealMoney
                                // 120 with PayMoney 100 gives GiveMoney 20.
                                var payOrderModel = new TopUpOrder()
                                {
                                    Id = item.Id,
                                    BillCode = item.BillCode,
                                    MemID = item.MemID,
                                    TotalMoney = item.PayMoney,
                                    RealMoney = item.RealMoney,
                                    GiveMoney = item.RealMoney - item.PayMoney,
                                    IsModify = 0,
                                    Remark = item.Remark,
                                    RevokeState = item.RevokeState,
                                    RevokeUid = item.RevokeMaserID,
                                    RevokeTime = string.IsNullOrWhiteSpace(item.RevokeTime) ? 0 : Convert.ToDateTime(item.RevokeTime).ToLongValue(),
                                    RevokeRemark = item.RevokeRemark,
                                    Source = 0,
                                    CreateUid = item.MasterID,
                                    CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue(),
                                    CurrentMoney = useAmount,
                                    CurrentPoint = usepoint,
                                    ShopID = item.ShopID,
                                    CompID = v8compinfo.ID
                                };
                                if (payOrderModel.ShopID == jjkshop.Id)
                                {
                                    payOrderModel.ShopID = v8shop.Id;
                                }
                                if (payOrderModel.CreateUid == jjkaccount.Id)
                                {
                                    payOrderModel.CreateUid = v8account.Id;
                                }
                                ls_topuplogs.Add(payOrderModel);
                                // Top-up payments use OrderType 11 and cover only cash, card and
                                // other payments. Revoked orders get a positive and negative pair,
                                // and non-revoked orders get a single positive row.
                                var orderpaymentmodel = new OrderPayment();
                                orderpaymentmodel.OrderType = 11;
                                orderpaymentmodel.OrderID = item.Id;
                                orderpaymentmodel.CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue();
                                orderpaymentmodel.ShopID = item.ShopID;
                                orderpaymentmodel.CompID = v8compinfo.ID;
                                orderpaymentmodel.CreateUid = item.MasterID;
                                orderpaymentmodel.MemID = item.MemID;
                                if (orderpaymentmodel.ShopID == jjkshop.Id)
                                {
                                    orderpaymentmodel.ShopID = v8shop.Id;
                                }
                                if (orderpaymentmodel.CreateUid == jjkaccount.Id)
                                {
                                    orderpaymentmodel.CreateUid = v8account.Id;
                                }
                                // Cash reuses the base object as its first row, so the card and
                                // other payments below copy from an object that already has the
                                // cash values. They overwrite the Id, status, code and amount on
                                // each copy.
                                if (item.PayCash > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        orderpaymentmodel.Id = IdWorker.Current.nextId(false);
                                        orderpaymentmodel.OrderStatus = 0;
                                        orderpaymentmodel.PaymentCode = "001";
                                        orderpaymentmodel.PayAmount = item.PayCash;
                                        ls_payments.Add(orderpaymentmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = "001";
                                        reversemodel.PayAmount = item.PayCash * -1;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        orderpaymentmodel.Id = IdWorker.Current.nextId(false);
                                        orderpaymentmodel.OrderStatus = 0;
                                        orderpaymentmodel.PaymentCode = "001";
                                        orderpaymentmodel.PayAmount = item.PayCash;
                                        ls_payments.Add(orderpaymentmodel);
                                    }
                                }
                                if (item.PayUnion > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        var unionPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        unionPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        unionPaymentmodel.OrderStatus = 0;
                                        unionPaymentmodel.PaymentCode = "004";
                                        unionPaymentmodel.PayAmount = item.PayUnion;
                                        ls_payments.Add(unionPaymentmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = "004";
                                        reversemodel.PayAmount = item.PayUnion * -1;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        var expendmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        expendmodel.Id = IdWorker.Current.nextId(false);
                                        expendmodel.OrderStatus = 0;
                                        expendmodel.PaymentCode = "004";
                                        expendmodel.PayAmount = item.PayUnion;
                                        ls_payments.Add(expendmodel);
                                    }
                                }
                                // Other payments use the same PayType code mapping as the order
                                // sections, and keep FlowNo in PayContent.
                                if (item.PayOther > 0M)
                                {
                                    if (item.RevokeState == 1)
                                    {
                                        var payOtherPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        payOtherPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        payOtherPaymentmodel.OrderStatus = 0;
                                        payOtherPaymentmodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                        payOtherPaymentmodel.PayAmount = item.PayOther;
                                        payOtherPaymentmodel.PayContent = item.FlowNo;
                                        ls_payments.Add(payOtherPaymentmodel);
                                        var reversemodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        reversemodel.Id = IdWorker.Current.nextId(false);
                                        reversemodel.OrderStatus = 1;
                                        reversemodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                        reversemodel.PayAmount = item.PayOther * -1;
                                        reversemodel.PayContent = item.FlowNo;
                                        ls_payments.Add(reversemodel);
                                    }
                                    else
                                    {
                                        var payOtherPaymentmodel = orderpaymentmodel.DeepCopyByReflect<OrderPayment>();
                                        payOtherPaymentmodel.Id = IdWorker.Current.nextId(false);
                                        payOtherPaymentmodel.OrderStatus = 0;
                                        payOtherPaymentmodel.PaymentCode = item.PayType == "001" ? "020" : item.PayType == "002" ? "010" : "";
                                        payOtherPaymentmodel.PayAmount = item.PayOther;
                                        payOtherPaymentmodel.PayContent = item.FlowNo;
                                        ls_payments.Add(payOtherPaymentmodel);
                                    }
                                }
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<TopUpOrder>(ls_topuplogs, "tbl_topup_log");
                            foreach (var sql in sqls)
                            {
                                try
                                {
                                    conn.Execute(sql, transaction: tran);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }
                            sqls = SqlDbTool.GetInsertSqlArray<OrderPayment>(ls_payments, "tbl_order_payment");
                            foreach (var sql in sqls)
                            {
                                try
                                {
                                    conn.Execute(sql, transaction: tran);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }
                        }
                        #endregion

                        #region 自定义字段
                        // Custom field definitions keep their Id, type and value settings.
                        // IsRequired inverts the source IsNull flag, so IsNull 0 gives IsRequired
                        // 1. Every field is marked custom and in use, with CanSetRequired 0 and
                        // CanSetUsed 1.
                        tabname = "自定义字段";
                        var cusfieldsjjk = jjkdp.Instance.Get<JJK_CustomFieldInfo>(string.Format("select * from tbl_customfield where CompID={0}", jjkcompinfo.Id));
                        if (cusfieldsjjk != null)
                        {
                            var ls_customfieldss = new List<CustomFields>();
                            foreach (var jgb in cusfieldsjjk)
                            {
                                var gsmodel = new CustomFields()
                                {
                                    Id = jgb.Id,
                                    Type = jgb.Type,
                                    FieldName = jgb.FieldName,
                                    FieldType = jgb.FieldType,
                                    FieldValue = jgb.FieldValue,
                                    IsRequired = jgb.IsNull == 0 ? 1 : 0,
                                    IsUsed = 1,
                                    IsCustom = 1,
                                    IsDelete = jgb.IsDelete,
                                    CreateTime = string.IsNullOrWhiteSpace(jgb.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(jgb.CreateTime).ToLongValue(),
                                    CompID = v8compinfo.ID,
                                    CanSetRequired = 0,
                                    CanSetUsed = 1,
                                    CreateUid = ""
                                };
                                if (v8account != null && !string.IsNullOrWhiteSpace(v8account.Id))
                                {
                                    gsmodel.CreateUid = v8account.Id;
                                }
                                ls_customfieldss.Add(gsmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<CustomFields>(ls_customfieldss, "tbl_custom_fields");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        //自定义字段健值	
                        tabname = "自定义字段健值";
                        // Field values keep their Id and point at their definition through
                        // CustomID and at the owning record through ModelID. ModelID is copied
                        // without remapping.
                        var cusfieldvalues = jjkdp.Instance.Get<JJK_CustomFieldVal>(string.Format("select * from tbl_customfieldval where CompID={0}", jjkcompinfo.Id));
                        if (cusfieldvalues != null)
                        {
                            var ls_customfieldvalues = new List<CustomFieldValue>();
                            foreach (var jgb in cusfieldvalues)
                            {
                                var gsmodel = new CustomFieldValue()
                                {
                                    Id = jgb.Id,
                                    CustomID = jgb.CustomfieldId,
                                    CompID = v8compinfo.ID,
                                    CustomType = jgb.Type,
                                    ModelID = jgb.ModelId,
                                    ModelValue = jgb.CustomfieldValue
                                };
                                ls_customfieldvalues.Add(gsmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<CustomFieldValue>(ls_customfieldvalues, "tbl_custom_field_value");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 系统八级推荐配置	
                        tabname = "系统八级推荐配置";
                        // Referral settings copy the eight level values, CkLevel and
                        // Recommendedway for each source row. They have no shop or creator fields
                        // to remap.
                        var referersetup = jjkdp.Instance.Get<JJK_RefererSetupInfo>(string.Format("select * from tbl_referersetup where CompID={0}", jjkcompinfo.Id));
                        if (referersetup != null)
                        {
                            var ls_referersetup = new List<SysRefererConfig>();
                            foreach (var jgb in referersetup)
                            {
                                var gsmodel = new SysRefererConfig()
                                {
                                    Id = jgb.Id,
                                    Level1 = jgb.Level1,
                                    Level2 = jgb.Level2,
                                    Level3 = jgb.Level3,
                                    Level4 = jgb.Level4,
                                    Level5 = jgb.Level5,
                                    Level6 = jgb.Level6,
                                    Level7 = jgb.Level7,
                                    Level8 = jgb.Level8,
                                    CompID = v8compinfo.ID,
                                    CkLevel = jgb.CkLevel,
                                    Recommendedway = jgb.Recommendedway
                                };
                                ls_referersetup.Add(gsmodel);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<SysRefererConfig>(ls_referersetup, "sys_referer_config");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移积分兑换订单
                        tabname = "积分兑换订单";
                        var jjkgiftlog = (List<JJK_GiftLogInfo>)null;
                        var jjkgiftlists = (List<JJK_GiftListsInfo>)null;
                        // Each gift exchange with a BillCode becomes an order marked IsResting 1.
                        // The order's money fields hold ExcPoint, and TotalNum counts the gift
                        // lines that share its BillCode.
                        if (jjkgiftlog != null)
                        {
                            var ls_orderlogs = new List<OrderLog>();
                            foreach (var item in jjkgiftlog)
                            {
                                if (!string.IsNullOrWhiteSpace(item.BillCode))
                                {
                                    decimal tempNum = jjkgiftlists.Where(p => p.BillCode == item.BillCode).Count();
                                    decimal usepoint = 0M;
                                    decimal useAmount = 0M;
                                    // The balance snapshots follow the same rule as the other
                                    // order sections: the log sharing the BillCode if there is
                                    // one, otherwise the latest log that is not after the exchange
                                    // time.
                                    if (jjkpointlog != null)
                                    {
                                        var _pointlog = jjkpointlog.Find(p => p.BillCode == item.BillCode);
                                        if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                        {
                                            usepoint = _pointlog.EndPoint;
                                        }
                                        else if (jjkpointlog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                        {
                                            _pointlog = jjkpointlog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                            if (_pointlog != null && !string.IsNullOrWhiteSpace(_pointlog.Id))
                                            {
                                                usepoint = _pointlog.EndPoint;
                                            }
                                        }
                                    }
                                    if (jjkmoneylog != null)
                                    {
                                        var _moneylog = jjkmoneylog.Find(p => p.BillCode == item.BillCode);
                                        if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                        {
                                            useAmount = _moneylog.EndMoney;
                                        }
                                        else if (jjkmoneylog.Any(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)))
                                        {
                                            _moneylog = jjkmoneylog.Where(p => Convert.ToDateTime(p.CreateTime) <= Convert.ToDateTime(item.CreateTime)).OrderByDescending(p => Convert.ToDateTime(p.CreateTime)).First();
                                            if (_moneylog != null && !string.IsNullOrWhiteSpace(_moneylog.Id))
                                            {
                                                useAmount = _moneylog.EndMoney;
                                            }
                                        }
                                    }
                                    var orderlogmodel = new OrderLog()
                                    {
                                        Id = item.Id,
                                        BillCode = item.BillCode,
                                        IsResting = 1,
                                        MemID = item.MemID,
                                        TotalNum = tempNum,
                                        TotalMoney = item.ExcPoint,
                                        DiscountMoney = item.ExcPoint,
                                        Remark = item.Remark,
                                        RevokeState = item.RevokeState,
                                        RevokeUid = item.RevokeMaserID,
                                        RevokeTime = string.IsNullOrWhiteSpace(item.RevokeTime) ? 0 : Convert.ToDateTime(item.RevokeTime).ToLongValue(),
                                        RevokeRemark = item.RevokeRemark,
                                        LogisticsWay = 1,
                                        CreateUid = item.MasterID,
                                        CreateTime = string.IsNullOrWhiteSpace(item.CreateTime) ? DateTime.Now.ToLongValue() : Convert.ToDateTime(item.CreateTime).ToLongValue(),
                                        CurrentMoney = useAmount,
                                        CurrentPoint = usepoint,
                                        ShopID = item.ShopID,
                                        CompID = v8compinfo.ID
                                    };
                                    // ExcType 0 gives OrderType 6 with Source 0. Any other ExcType
                                    // gives OrderType 8 with Source 4.
                                    if (item.ExcType == 0)
                                    {
                                        orderlogmodel.OrderType = 6;
                                        orderlogmodel.Source = 0;
                                    }
                                    else
                                    {
                                        orderlogmodel.OrderType = 8;
                                        orderlogmodel.Source = 4;
                                    }
                                    // State 1, 2 and 3 map to Status 4, 8 and 5. Any other State
                                    // leaves Status at its default.
                                    if (item.State == 1)
                                    {
                                        orderlogmodel.Status = 4;
                                    }
                                    else if (item.State == 2)
                                    {
                                        orderlogmodel.Status = 8;
                                    }
                                    else if (item.State == 3)
                                    {
                                        orderlogmodel.Status = 5;
                                    }
                                    if (orderlogmodel.ShopID == jjkshop.Id)
                                    {
                                        orderlogmodel.ShopID = v8shop.Id;
                                    }
                                    if (orderlogmodel.CreateUid == jjkaccount.Id)
                                    {
                                        orderlogmodel.CreateUid = v8account.Id;
                                    }
                                    ls_orderlogs.Add(orderlogmodel);
                                }
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<OrderLog>(ls_orderlogs, "tbl_order_log");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 迁移积分兑换订单详情
                        tabname = "积分兑换订单详情";
                        // Gift lines find their exchange through BillCode and their goods in
                        // jjkgoodss through GiftID. The goods supplies the point, price and
                        // exchange fields of the detail row.
                        if (jjkgiftlists != null)
                        {
                            var ls_olds = new List<OrderDetail>();
                            foreach (var item in jjkgiftlists)
                            {
                                if (!string.IsNullOrWhiteSpace(item.BillCode))
                                {
                                    var jjkorderlogmodel = jjkgiftlog.Find(p => p.BillCode == item.BillCode);
                                    var jjkgoodsinfo = jjkgoodss.Find(p => p.Id == item.GiftID);
                                    var orderDetail = new OrderDetail();
                                    orderDetail.Id = item.Id;
                                    orderDetail.OrderID = jjkorderlogmodel.Id;
                                    orderDetail.OrderCode = item.BillCode;
                                    orderDetail.GoodsType = (int)item.GiftType;
                                    orderDetail.BatchCode = item.BatchCode;
                                    orderDetail.GoodsID = item.GiftID;
                                    orderDetail.GoodsCode = item.GiftCode;
                                    orderDetail.GoodsName = item.GiftName;
                                    orderDetail.PointPercent = jjkgoodsinfo.PointType;
                                    orderDetail.PurchasePrice = jjkgoodsinfo.XPrice;
                                    orderDetail.DiscountPrice = jjkgoodsinfo.ExchangePoint;
                                    orderDetail.IsPoint = jjkgoodsinfo.IsPoint;
                                    // Number and RefundableQty both start at ExcNum. TotalMoney is
                                    // the whole exchange's ExcPoint, so every line of a multi-line
                                    // exchange carries the order total.
                                    orderDetail.Number = item.ExcNum;
                                    orderDetail.RefundableQty = item.ExcNum;
                                    orderDetail.TotalMoney = jjkorderlogmodel.ExcPoint;
                                    orderDetail.Staff = string.Empty;
                                    orderDetail.CompID = v8compinfo.ID;
                                    ls_olds.Add(orderDetail);
                                }
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<OrderDetail>(ls_olds, "tbl_order_detail");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion

                        #region 微商城联系地址
                        // Addresses keep their Id and member link. Province, city, area and zip
                        // code are left blank, and only the area code and full address text are
                        // copied.
                        tabname = "微商城联系地址";
                        var memaddressesjjk = jjkdp.Instance.Get<JJK_MemAddressInfo>(string.Format("select * from tbl_memaddress where CompID={0}", jjkcompinfo.Id));
                        if (memaddressesjjk != null)
                        {
                            // All address rows share one CreateTime taken once before the loop. It
                            // is a DateTime value, unlike the long times used in other sections.
                            var currTime = DateTime.Now;
                            var ls_wxmallconsigneeaddresss = new List<WxMallConsigneeAddress>();
                            foreach (var item in memaddressesjjk)
                            {
                                var model = new WxMallConsigneeAddress()
                                {
                                    Id = item.ad_Id,
                                    MemID = item.MemId,
                                    Consignee = item.ad_name,
                                    Mobile = item.ad_mobile,
                                    Province = "",
                                    City = "",
                                    Area = "",
                                    Address = item.ad_address,
                                    ZipCode = "",
                                    IsDefault = item.ad_IsDefault,
                                    CompID = v8compinfo.ID,
                                    CreateTime = currTime,
                                    AreaCode = item.ad_addressCode
                                };
                                ls_wxmallconsigneeaddresss.Add(model);
                            }
                            var sqls = SqlDbTool.GetInsertSqlArray<WxMallConsigneeAddress>(ls_wxmallconsigneeaddresss, "wx_mall_consignee_address");
                            foreach (var sql in sqls)
                            {
                                conn.Execute(sql, transaction: tran);
                            }
                        }
                        #endregion
                        // Committing here makes all sections permanent at once. The transfer log
                        // below is written afterwards, so its failure cannot undo the migration.
                        tran.Commit();
                        flag = true;
                        #region 迁移记录
                        // Saving the transfer log has its own try block, so an error here is only
                        // logged and the method still reports success.
                        try
                        {
                            // An existing log is marked finished with the current time and the
                            // caller's UserName. Otherwise a new log records both companies' IDs,
                            // codes and names, with the same time used for CreateTime.
                            if (jjktranslog != null && !string.IsNullOrWhiteSpace(jjktranslog.Id))
                            {
                                jjktranslog.JJKToV8Time = DateTime.Now.ToLongValue();
                                jjktranslog.State = 1;
                                jjktranslog.UserName = UserName;
                            }
                            else
                            {
                                jjktranslog = new JJK_TransferLog();
                                jjktranslog.JJKCompID = jjkcompinfo.Id;
                                jjktranslog.JJKCompCode = jjkcompinfo.CompCode;
                                jjktranslog.JJKCompName = jjkcompinfo.CompName;
                                jjktranslog.V8CompID = v8compinfo.ID;
                                jjktranslog.V8CompCode = v8compinfo.CompCode;
                                jjktranslog.V8CompName = v8compinfo.CompName;
                                jjktranslog.JJKToV8Time = DateTime.Now.ToLongValue();
                                jjktranslog.V8ToJJKTime = 0;
                                jjktranslog.UserName = UserName;
                                jjktranslog.State = 1;
                                jjktranslog.CreateTime = jjktranslog.JJKToV8Time;
                                jjktranslog.Remark = string.Empty;
                                // TaskOrderStartTime is 1 when a consumption order list was
                                // loaded, and 0 when jjkorderlog is null.
                                jjktranslog.TaskOrderStartTime = 1;
                                if (jjkorderlog == null)
                                {
                                    jjktranslog.TaskOrderStartTime = 0;
                                }
                            }
                            // A false result from SaveJJKTransferLog logs the log object as JSON,
                            // so the record can be rebuilt by hand from the error log.
                            if (!SaveJJKTransferLog(jjktranslog))
                            {
                                var jsoncontent = JsonConvert.SerializeObject(jjktranslog);
                                LoggerHelper.Error(string.Format("久久客数据迁移新纳客：数据迁移成功,保存久久客迁移记录失败：JJK_TransferLog:{0}", jsoncontent), null);
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.Error(string.Format("久久客数据迁移新纳客：数据迁移成功,保存久久客迁移记录失败:{0}", ex.Message), null);
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Any exception in a section logs tabname and the message, then rolls back
                        // every V8 change made since BeginTransaction.
                        flag = false;
                        LoggerHelper.Error(string.Format("久久客数据迁移新纳客失败：{0}--{1}", tabname, ex.Message), ex);
                        tran.Rollback();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions before the transaction, such as failures while building connection
                // strings or reading validation rows, end up here and give the generic failure
                // result.
                flag = false;
                LoggerHelper.Error(string.Format("久久客数据迁移新纳客失败：{0}", ex.Message), ex);
            }
            // Only the committed path sets flag, so both catch paths return code 009902.
            // Validation failures returned earlier with 009901.
            if (flag)
            {
                return new ToResultJson(1, "000000", "久久客数据升级新纳客成功");
            }
            else
            {
                return new ToResultJson(0, "009902", "久久客数据升级新纳客失败");
            }
        }
    }
}
