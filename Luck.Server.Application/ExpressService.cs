/*
 * Keeps the sys_express courier-company table in step with results from CommonUtil.GetAliCloudApi
 * and answers lookups on it. AddExpress fetches the full list in mode "2", empties the table
 * through DeleteInfo if GetList finds any rows, then inserts one row per returned entry through
 * Insert. Reads use the helper on the read connection string, while deletes and inserts use a
 * separate helper on the write connection string. GetExpressInfo forwards a tracking query in mode
 * "1" and wraps the outcome in ToResultJson.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Server.Application
{
    public class ExpressService
    {
        /// <summary>
        /// Static helper shared by every call; all SELECT queries in this class go through this
        /// read connection, except the paged query, which builds its own repository.
        /// </summary>
        private static ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);

        /// <summary>
        /// Used only by DeleteInfo and Insert, so every change to sys_express goes through the
        /// write connection.
        /// </summary>
        private static ServerDapperHelper _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        #region 新增
        public static void AddExpress()
        {
            int code = 0;
            // The call sets code by reference. Here 0 means the call failed, and objs is then not
            // used.
            dynamic objs = CommonUtil.GetAliCloudApi("2", string.Empty, string.Empty, string.Empty, ref code);
            // Returning before the delete keeps the existing rows when the remote call fails.
            if (code == 0)
            {
                LoggerHelper.Redis("阿里云API调用快递公司信息出错");
                return;
            }
            //  先清空表
            if (GetList().Count > 0)
            {
                // If clearing fails, no inserts run and the old rows are left as they were.
                if (!DeleteInfo())
                {
                    LoggerHelper.Redis($"快递公司表清空错误");
                    return;
                }
            }
            // objs is dynamic, so each entry's fields are read by member name at run time.
            foreach (var info in objs)
            {
                // Each row gets a fresh id from IdWorker rather than anything supplied by the
                // remote data.
                Express model = new Express()
                {
                    Id = IdWorker.Current.nextId(false, 0L),
                    simpleName = info.simpleName,
                    expName = info.expName,
                    phone = info.phone,
                    imgUrl = info.imgUrl,
                    url = info.url,
                    note = info.note,
                };
                // A failed insert stops the loop. Rows inserted before it stay, and the rest of
                // the list is skipped.
                if (!Insert(model))
                {
                    LoggerHelper.Redis($"快递公司新增错误：{model.expName}");
                    return;
                }
            }
        }

        #endregion

        #region 查询
        /// <summary>
        /// 获取快递公司信息
        /// </summary>
        /// <param name="simpleName"></param>
        /// <returns></returns>
        public static ExpressOutputDto GetExpress(string simpleName)
        {
            string sqlStr = "select * from sys_express where simpleName = @simpleName";
            // Returns null when no row has that simpleName.
            return _ServerDapperHelper.Instance.Get<ExpressOutputDto>(sqlStr, new { simpleName }).FirstOrDefault();
        }

        /// <summary>
        /// 分页获取快递公司列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="expressName">快递公司名称</param>
        /// <param name="total"></param>
        /// <returns></returns>
        public static List<ExpressOutputDto> GetExpressList(int page, int rows, string expressName, out int total)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            // Page numbers are 1-based, and page 0 is treated like page 1. For example, page 3
            // with rows 20 gives skip 40.
            int skip = page == 0 ? 0 : (page - 1) * rows;
            param.AddOrReplace("skip", skip);
            param.AddOrReplace("rows", rows);
            // MySQL LIMIT offset,count form, filled from the skip and rows parameters.
            string limitStr = " LIMIT @skip,@rows  ";
            StringBuilder sb = new StringBuilder();
            sb.Append(" select * from sys_express  ");
            // The name filter is added only for non-blank input. It is wrapped in % for a
            // substring match, so "顺" becomes "%顺%".
            if (!string.IsNullOrWhiteSpace(expressName))
            {
                sb.Append(" where expName like @expressName");
                param.AddOrReplace("expressName", string.Format("%{0}%", expressName));
            }
            // The filtered query becomes a derived table. SQL_CALC_FOUND_ROWS with the second
            // statement's FOUND_ROWS() reports how many rows matched before LIMIT, which GetPaged
            // returns as total.
            string sqlStr = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            List<ExpressOutputDto> list = new MySqlDapperRepository(DBConnectionStrings.WelrelixManageCenterReadConnStr).GetPaged<ExpressOutputDto>(sqlStr, out total, param);
            // A null result is turned into an empty list, so callers never get null.
            if (list == null || !list.Any())
            {
                return new List<ExpressOutputDto>();
            }
            return list;
        }

        /// <summary>
        /// 根据快递公司名称获取快递公司列表
        /// </summary>
        /// <param name="expressName">快递公司名称</param>
        /// <returns></returns>
        public static List<ExpressOutputDto> GetExpressListByOrder(string expressName)
        {
            string sqlStr = "select * from sys_express where expName like @expressName";
            // A null expressName formats to "%%", which matches every non-null expName.
            return _ServerDapperHelper.Instance.Get<ExpressOutputDto>(sqlStr, new { expressName = string.Format("%{0}%", expressName) });
        }
        /// <summary>
        /// 根据快递公司简称获取快递公司信息
        /// </summary>
        /// <param name="simpName">快递公司简称</param>
        /// <returns></returns>
        public static ExpressOutputDto GetExpressListBySimpName(string simpName)
        {
            // Only expName and simpleName are selected, so the DTO's other properties keep their
            // default values.
            string sqlStr = "select expName,simpleName from sys_express where simpleName=@simpName";
            return _ServerDapperHelper.Instance.Get<ExpressOutputDto>(sqlStr, new { simpName }).FirstOrDefault();
        }

        /// <summary>
        /// 获取所有的快递公司
        /// </summary>
        /// <returns></returns>
        public static List<ExpressOutputDto> GetAllExpressList()
        {
            string sqlStr = string.Format("select * from sys_express");
            return _ServerDapperHelper.Instance.Get<ExpressOutputDto>(sqlStr);
        }
        /// <summary>
        /// 物流信息获取
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public static ToResultJson GetExpressInfo(LogisticDto inputDto)
        {
            int code = 0;
            // Mode "1" passes the tracking number, courier type and mobile number to the remote
            // call.
            dynamic obj = CommonUtil.GetAliCloudApi("1", inputDto.ExpressNumber, inputDto.ExpressType, inputDto.ExpressMobile, ref code);
            // Only code 1 counts as success. Any other value returns "999999" with the remote
            // object passed as the third argument.
            if (code == 1)
            {
                return new ToResultJson(1, "000000") { data = obj };
            }
            return new ToResultJson(0, "999999",obj);
        }
        /// <summary>
        /// 获取当前快递公司列表
        /// </summary>
        /// <returns></returns>
        private static List<Express> GetList()
        {
            // Loads full entity rows. AddExpress uses the result only to check whether the table
            // is empty.
            string sqlStr = @"SELECT * FROM sys_express";
            return _ServerDapperHelper.Instance.Get<Express>(sqlStr);
        }
        #endregion

        private static bool DeleteInfo()
        {
            bool state = true;
            try
            {
                {
                    // The condition "1=1" matches every row, so the whole table is deleted.
                    _ServerWriteDapperHelper.Instance.Delete<Express>("sys_express", "1=1");
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed and reported only as false.
                state = false;
            }
            return state;
        }

        private static bool Insert(Express model)
        {
            bool state = true;
            try
            {
                {
                    // Inserts into sys_express with "id" as the key column. The returned count is
                    // ignored, so only an exception marks failure.
                    _ServerWriteDapperHelper.Instance.Add<Express>(model, "sys_express", "id");
                }
            }
            catch (Exception)
            {
                state = false;
            }
            return state;
        }
    }

}
