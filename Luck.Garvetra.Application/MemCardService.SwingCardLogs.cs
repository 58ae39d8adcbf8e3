/*
 * Lists and exports swing-card log records for the current company, joining each log row to its
 * member card, creating user and shop, and limiting branch-shop logins to their own shop. Both
 * methods build the same WHERE clause from the search DTO and _WorkContext. The list method runs a
 * paged query and reformats the timestamps it gets back. The export method does not run the query;
 * it saves the unpaged SQL text as an Excel export task through DoTaskLogService.
 */
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
        #region 摇小摇获取优惠券活动

        /// <summary>
        /// 获取摇一摇记录列表
        /// </summary>
        /// <param name="page">当前页码</param>
        /// <param name="rows">当前页记录数</param>
        /// <param name="total">总记录数</param>
        /// <param name="inputDto">查询条件</param>
        public List<MemberSwingCardLogReportDto> GetSwingCardLogList(int page, int rows, out int total, MemberSwingCardLogReportSearchDto inputDto)
        {
            // The out parameter must be assigned before returning; GetPaged overwrites it with the
            // real count.
            total = 0;

            StringBuilder strWhere = new StringBuilder();
            // The company filter always comes first, so every later clause can start with AND.
            strWhere.AppendFormat(" ml.CompID='{0}' ", _WorkContext.CompID);
            //开始和结束时间
            if (inputDto.STime > 0)
            {
                // Only positive bounds are applied, so a zero or negative STime or ETime leaves
                // that side of the range open.
                strWhere.AppendFormat(" AND ml.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                strWhere.AppendFormat(" AND ml.CreateTime<='{0}' ", inputDto.ETime);
            }
            //会员编号、手机号、姓名、外部卡号
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                // A single keyword is matched exactly against card number, mobile and outer card
                // number, and as a substring of the member name.
                strWhere.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", MySqlHelper.EscapeString(inputDto.CardId));
            }
            //根据登录门店判断
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                //总店账户查询
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    // When the logged-in shop is the main shop, the shop filter is optional and
                    // comes from the DTO; any other shop is always restricted to its own ShopID.
                    strWhere.AppendFormat(" AND ml.ShopId='{0}' ", MySqlHelper.EscapeString(inputDto.ShopId));
                }
            }
            else
            {
                //门店账户
                strWhere.AppendFormat(" AND ml.ShopId='{0}' ", _WorkContext.ShopID);
            }

            // The offset is (page - 1) * rows, so page 3 with 20 rows gives LIMIT 40, 20; page 0
            // is treated like page 1 and gives offset 0.
            string orderByWhere = string.Format(" ORDER BY ml.CreateTime desc " +
                                            " LIMIT {0}, {1}  ",
                                                page == 0 ? 0 : (page - 1) * rows, rows);

            // SQL_CALC_FOUND_ROWS makes the following FOUND_ROWS() return the match count without
            // the LIMIT, which becomes the total for the pager.
            string strSql = string.Format(
                                @"SELECT SQL_CALC_FOUND_ROWS m.CardID,m.CardName,ml.Point,ml.CreateTime,u.UserName,s.ShopName
FROM tbl_member_swingcard_log ml
LEFT JOIN tbl_member_card m ON ml.MemID = m.Id and ml.CompID = m.CompID
LEFT JOIN tbl_user u ON ml.CreateUid = u.Id and ml.CompID = u.CompID
LEFT JOIN tbl_shop s ON ml.ShopID = s.Id and ml.CompID = s.CompID WHERE {0} {1};  SELECT FOUND_ROWS() as total;", strWhere.ToString(), orderByWhere);


            // No parameter object is passed because every filter value is already written into the
            // SQL text.
            List<MemberSwingCardLogReportDto> modelList = _GarvetraDapperHelper.Instance.GetPaged<MemberSwingCardLogReportDto>(strSql, out total, null);

            //格式化日期
            if (modelList != null && modelList.Count > 0)
            {
                foreach (MemberSwingCardLogReportDto model in modelList)
                {
                    //对所有日期添加日期格式
                    if (!string.IsNullOrWhiteSpace(model.CreateTime))
                    {
                        // The timestamp is expected as a 14-digit string, and each insert index
                        // counts the separators already added, so 12345678901234 becomes
                        // 1234-56-78 90:12:34.
                        model.CreateTime = (model.CreateTime).ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                    }
                }
            }
            return modelList;
        }

        /// <summary>
        /// 添加摇一摇记录导出任务
        /// </summary>
        /// <param name="inputDto">查询条件</param>
        public ToResultJson ExportSwingCardLog_Plan(MemberSwingCardLogReportSearchDto inputDto, string date)
        {
            // This filter is the same as in GetSwingCardLogList; keep the two in step so the
            // export matches what the list shows.
            StringBuilder strWhere = new StringBuilder();
            strWhere.AppendFormat(" ml.CompID='{0}' ", _WorkContext.CompID);
            //开始和结束时间
            if (inputDto.STime > 0)
            {
                strWhere.AppendFormat(" AND ml.CreateTime>='{0}' ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                strWhere.AppendFormat(" AND ml.CreateTime<='{0}' ", inputDto.ETime);
            }
            //会员编号、手机号、姓名、外部卡号
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                strWhere.AppendFormat(" AND (m.CardID='{0}' OR m.Mobile='{0}' OR m.CardName LIKE '%{0}%' OR m.OutCardID='{0}')", MySqlHelper.EscapeString(inputDto.CardId));
            }
            //根据登录门店判断
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                //总店账户查询
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    strWhere.AppendFormat(" AND ml.ShopId='{0}' ", MySqlHelper.EscapeString(inputDto.ShopId));
                }
            }
            else
            {
                //门店账户
                strWhere.AppendFormat(" AND ml.ShopId='{0}' ", _WorkContext.ShopID);
            }

            // There is no LIMIT here, so the export covers every matching row.
            string orderByWhere = string.Format(" ORDER BY ml.CreateTime desc ");

            // There is no FOUND_ROWS part because the export needs no total count.
            string strSql = string.Format(
            @"SELECT m.CardID,m.CardName,ml.Point,ml.CreateTime,u.UserName,s.ShopName
FROM tbl_member_swingcard_log ml
LEFT JOIN tbl_member_card m ON m.Id=ml.MemID and m.CompID=ml.CompID
LEFT JOIN tbl_user u ON u.Id=ml.CreateUid and u.CompID=ml.CompID
LEFT JOIN tbl_shop s ON s.Id=ml.ShopID and s.CompID=ml.CompID WHERE {0} {1}; ", strWhere.ToString(), orderByWhere);

            // The query is stored as text in MainCloumns together with the caller's date, and the
            // task is created in the handling state with the swing-card report type.
            DoTaskLog doTaskLog = new DoTaskLog()
            {
                MainCloumns = strSql,
                ChildCloumns = date,
                TaskType = (int)TaskTypeEnum.ExcelExport,
                TaskState = (int)TaskStateEnum.HandlingState,
                TaskName = TaskReportTypeEnum.SwingCardLog.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.SwingCardLog
            };

            return new DoTaskLogService(_WorkContext).Add(doTaskLog);
        }
        #endregion  摇小摇获取优惠券活动
    }
}
