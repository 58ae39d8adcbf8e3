/*
 * Keeps the link between a mini-program user's openid and a merchant account in two MySQL tables,
 * one for the boss-assistant app and one for the restaurant app. Lookups go through the read
 * connection, and inserts, updates and deletes go through the write connection. addbossUser and
 * UpdateBossUser look up the boss row by CompID and either set its openid or insert a new row.
 * addRestaurantAppletUser replaces the row for an account, and RemoveOpenID deletes by openid.
 * Success replies carry code 000000 with status 0; the only failure, in RemoveOpenID, carries
 * status 1.
 */
using System;
using System.Linq;
using System.Dynamic;
using System.Data.SqlClient;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.DTO;
using Luck.Server.Domain;
using Dapper;
using Luck.Garvetra.DTO;
using Luck.Server.Domain.Entities;
using Luck.Server.Application;
using Luck.Server.Domain.Entities.VipServer.CompInfo;
using Luck.Common.Core;

namespace Luck.Garvetra.Application
{
    public class BossAssistantService
    {
        /// <summary>
        /// The two helpers split the traffic: this one serves SELECTs, and the next serves every
        /// INSERT, UPDATE and DELETE.
        /// </summary>
        private ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        private ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        public bossUserinfo GetbossUserinfo(string openid)
        {
            string sql = "SELECT * FROM tbl_v8_lbzs_user_info WHERE OpenID=@OpenID";
            // Returns the first match, or null when there is none or when Get itself returns null.
            return _ServerDapperHelper.Instance.Get<bossUserinfo>(sql, new { OpenID = openid })?.FirstOrDefault();
        }
        private bossUserinfo GetBossUserinfoByCompID(int compid)
        {
            string userSql = string.Format("SELECT * FROM tbl_v8_lbzs_user_info WHERE CompID={0}", compid);
            return _ServerDapperHelper.Instance.Single<bossUserinfo>(userSql);
        }
        public ToResultJson addbossUser(MasterLoginInputDto inputDto, string openid, ChainWorkContext workContext)
        {
            #region 添加小程序用户表

            //以商户的CompID查询是否存在
            bossUserinfo user = GetBossUserinfoByCompID(workContext.CompID);
            if (user != null)
            {   //不为空修改openid
                // The write is skipped when the openid already matches. The returned user keeps
                // the openid read from the table, so after an update it still shows the old value.
                if (user.openid != openid)
                {
                    string updatesql = "update tbl_v8_lbzs_user_info set openid=@openid where CompID=@CompID";
                    _ServerWriteDapperHelper.Instance.Update(updatesql, new { openid = openid, CompID = user.CompID });
                }
            }
            else
            {//为空则新增
                user = new bossUserinfo();
                // IdWorker supplies the row's ID in code rather than letting the database generate
                // it.
                user.Id = IdWorker.Current.nextId();
                user.MasterId = inputDto.MasterAccount;
                user.CompID = workContext.CompID.ToString();
                user.CompCode = workContext.CompCode;
                user.openid = openid;
                //插入数据
                _ServerWriteDapperHelper.Instance.Add<bossUserinfo>(user, "tbl_v8_lbzs_user_info", user.Id);
            }
            #endregion
            // This reply puts the user under data.userinfo, while UpdateBossUser puts it under
            // data.bossUserinfo.
            return new ToResultJson()
            {
                code = "000000",
                data = new { userinfo = user },
                msg = "操作成功",
                status = 0
            };


        }
        /// <summary>
        /// Replaces the openid of the existing row for the same CompID, and inserts a new row when none exists.
        /// </summary>
        public ToResultJson UpdateBossUser(MasterLoginInputDto inputDto, string openid, ChainWorkContext workContext)
        {
            #region 添加小程序用户表
            bossUserinfo existing = GetBossUserinfoByCompID(workContext.CompID);
            if (existing != null)
            {
                // Unlike addbossUser, the openid is written even when it is unchanged. The
                // in-memory copy is updated too, so the reply shows the new openid.
                _ServerWriteDapperHelper.Instance.Update("update tbl_v8_lbzs_user_info set openid=@openid where CompID=@CompID", new { openid = openid, CompID = existing.CompID });
                existing.openid = openid;
                return new ToResultJson()
                {
                    code = "000000",
                    data = new { bossUserinfo = existing },
                    msg = "操作成功",
                    status = 0
                };
            }
            var user = new bossUserinfo();
            user.Id = IdWorker.Current.nextId();
            user.MasterId = inputDto.MasterAccount;
            user.CompID = workContext.CompID.ToString();
            user.CompCode = workContext.CompCode;
            user.openid = openid;
            //插入数据
            _ServerWriteDapperHelper.Instance.Add<bossUserinfo>(user, "tbl_v8_lbzs_user_info", user.Id);
            #endregion
            return new ToResultJson()
            {
                code = "000000",
                data = new { bossUserinfo = user },
                msg = "操作成功",
                status = 0
            };


        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="openid"></param>
        /// <param name="loginType"></param>
        /// <returns></returns>
        public ToResultJson RemoveOpenID(string openid, int loginType)
        {
            ToResultJson resultJson = new ToResultJson();
            // A null or empty openid deletes nothing and returns code 999999 with status 1.
            if (!string.IsNullOrEmpty(openid))
            {
                // loginType 0 selects the boss-assistant table; any other value, not only 1,
                // selects the restaurant table.
                if (loginType == 0)
                {
                    string sql = "DELETE from tbl_v8_lbzs_user_info WHERE openid=@openid";
                    // The DELETE runs through the same Update call used for UPDATE statements and
                    // removes every row with this openid.
                    _ServerWriteDapperHelper.Instance.Update(sql, new { openid = openid });
                }
                else 
                {
                    string sql = "DELETE from tbl_v8_restaurant_applet_user_info WHERE openid=@openid";
                    _ServerWriteDapperHelper.Instance.Update(sql, new { openid = openid });
                }
                resultJson = new ToResultJson()
                {
                    code = "000000",
                    msg = "操作成功",
                    status = 0
                };
            }
            else
            {
                resultJson = new ToResultJson()
                {
                    code = "999999",
                    msg = "操作失败",
                    status = 1
                };
            }
            return resultJson;
        }
        /// <summary>
        /// 新增餐饮小程序的登陆用户信息保存
        /// </summary>
        /// <param name="inputDto"></param>
        /// <param name="openid"></param>
        /// <param name="workContext"></param>
        /// <returns></returns>
        public ToResultJson addRestaurantAppletUser(MasterLoginInputDto inputDto, string openid, ChainWorkContext workContext)
        {
            //先删除根据账号和商户号
            _ServerWriteDapperHelper.Instance.Update("delete from tbl_v8_restaurant_applet_user_info where MasterAcc=@MasterAcc and CompID=@CompID and CompCode=@CompCode", new { MasterAcc = inputDto.MasterAccount, CompID = workContext.CompID, CompCode = inputDto.CompCode });
            #region 添加小程序用户表
            // The delete just above clears earlier rows for this account and company, so each call
            // writes a fresh row with a new ID and the latest openid.
            restaurantAppletUserInfo user = new restaurantAppletUserInfo();
            user.Id = IdWorker.Current.nextId();
            user.MasterAcc = inputDto.MasterAccount;
            user.CompID = workContext.CompID;
            user.CompCode = workContext.CompCode;
            user.openid = openid;
            //插入数据
            _ServerWriteDapperHelper.Instance.Add<restaurantAppletUserInfo>(user, "tbl_v8_restaurant_applet_user_info", user.Id);
            #endregion
            return new ToResultJson()
            {
                code = "000000",
                data = new { userinfo = user },
                msg = "操作成功",
                status = 0
            };
        }
        /// <summary>
        /// It queries by OpenID, running the same SELECT as GetRestaurantAppletUserinfo.
        /// </summary>
        private restaurantAppletUserInfo GetRestaurantAppletUserinfoByCompID(string openId)
        {
            string restaurantSql = "SELECT * FROM tbl_v8_restaurant_applet_user_info WHERE OpenID=@OpenID";
            return _ServerDapperHelper.Instance.Get<restaurantAppletUserInfo>(restaurantSql, new { OpenID = openId })?.FirstOrDefault();
        }
        public restaurantAppletUserInfo GetRestaurantAppletUserinfo(string openid)
        {
            string sql = "SELECT * FROM tbl_v8_restaurant_applet_user_info WHERE OpenID=@OpenID";
            // Returns the first match or null. Several rows can share an openid, because inserts
            // only clear earlier rows of the same account and company.
            return _ServerDapperHelper.Instance.Get<restaurantAppletUserInfo>(sql, new { OpenID = openid })?.FirstOrDefault();
        }
    }
}
