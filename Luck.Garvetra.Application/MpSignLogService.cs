/*
 * Reads member sign-in records three ways: a paged list of sign-ins with member card data and the
 * coupons given for each, a check whether a member has signed in today, and a paged per-day
 * summary. Both paged lists run raw MySQL through MySqlDapperRepository on the read connection.
 * They page with LIMIT and take their totals from SQL_CALC_FOUND_ROWS and FOUND_ROWS. Coupons for
 * the listed sign-ins are then read through the repository and attached in memory.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 签到记录
    /// </summary>
    public class MpSignLogService : ServiceBase
    {
        private readonly IMpSignLogRepository _MpSignLogRepository;

        private readonly IMpSignRuleRepository _MpSignRuleRepository;

        private readonly IMpSignLogConponRepository _MpSignLogConponRepository;

        public MpSignLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _MpSignLogRepository = new MpSignLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignRuleRepository = new MpSignRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignLogConponRepository = new MpSignLogConponRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取签到记录列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MpSignLogDto> GetSignLogListByPage(int page, int rows, out int total, string key, long start, long end)
        {
            StringBuilder sb = new StringBuilder();
            // The LEFT JOIN keeps sign-ins whose member card row is missing, leaving the card
            // columns null. The company id is formatted into the SQL directly, while the card
            // number is bound as @CardID.
            sb.AppendFormat("SELECT l.Id,m.CardID,m.CardName,l.CreateTime,l.ContinuitySignDay,l.ContinuitySignPoint,l.GivePoint FROM "
                + " mp_sign_log l LEFT JOIN tbl_member_card m ON m.Id = l.MemID and m.CompID = l.CompID WHERE ");
            sb.AppendFormat(" l.CompID={0}", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                sb.Append(" AND m.CardID=@CardID");
            }
            // start and end filter only when positive, so 0 means no bound; both bounds are
            // inclusive.
            if (start > 0)
            {
                sb.AppendFormat(" AND l.CreateTime>={0}", start);
            }
            if (end > 0)
            {
                sb.AppendFormat(" AND l.CreateTime<={0}", end);
            }
            sb.Append(" ORDER BY l.CreateTime DESC");

            string pageStr = "";
            // Page 0 and page 1 both start at row 0; page 3 with 20 rows gives LIMIT 40,20.
            pageStr = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // The query is wrapped as a derived table so that SQL_CALC_FOUND_ROWS counts all
            // matches. The second statement's FOUND_ROWS() then gives that count as total despite
            // the LIMIT.
            string countSql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " + pageStr + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            var data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MpSignLogDto>(countSql, out total, new { CardID = key });

            var ids = data.Select(m => m.Id).ToArray();
            // Coupons for every sign-in on this page are loaded in one query and grouped per
            // sign-in in the loop below.
            var conponlist = _MpSignLogConponRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.SignLogID));

            foreach (var item in data)
            {
                // Every row gets a list, empty when no coupon was given, so ConponList is never
                // null in the result.
                item.ConponList = new List<MpSignLogConponDto>();
                if (conponlist.Any(m => m.SignLogID == item.Id))
                {
                    foreach (var c in conponlist.Where(m => m.SignLogID == item.Id).ToList())
                    {
                        MpSignLogConponDto conponDto = new MpSignLogConponDto();
                        conponDto.Id = c.Id;
                        conponDto.SignLogID = c.SignLogID;
                        conponDto.ConponID = c.ConponID;
                        conponDto.ConponName = c.ConponName;
                        conponDto.Qty = c.Qty;
                        item.ConponList.Add(conponDto);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// 查询会员当天是否已经签到
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public bool SelectMemberSign(string memId)
        {
            // Builds the start of today as a number of the form yyyyMMdd000000: year times 10^10,
            // month times 10^8, day times 10^6. Any sign-in of the member in this company with
            // CreateTime at or above it counts as signed in today. Uses the server's local clock.
            long start = DateTime.Now.Year * 10000000000 + DateTime.Now.Month * 100000000 + DateTime.Now.Day * 1000000;
            if (_MpSignLogRepository.Contains(m => m.CompID == _WorkContext.CompID && m.MemID == memId && m.CreateTime >= start))
            {
                return true;
            }

            return false;
        }

        public List<MpSignLogStatisticalDto> GetSignStatisticalListByPage(int page, int rows, out int total, string start, string end)
        {
            StringBuilder sb = new StringBuilder();
            // Groups sign-ins by calendar day, counting them and summing GivePoint and
            // ContinuitySignPoint. Qty is the total coupon quantity given that day in the company,
            // or 0 when none.
            sb.AppendFormat("SELECT DATE_FORMAT(CreateTime,'%Y-%m-%d') as CreateTime , "
                + " COUNT(1) as Count,SUM(GivePoint) GivePoint,SUM(ContinuitySignPoint) ContinuitySignPoint,"
                + " IFNULL((SELECT SUM(c.Qty) FROM mp_sign_log_conpon c WHERE "
                + " date_format(c.CreateTime, '%Y-%m-%d') = date_format(l.CreateTime, '%Y-%m-%d') AND CompID = {0}), 0) Qty FROM mp_sign_log l WHERE CompID = {0} GROUP BY  date_format(CreateTime, '%Y-%m-%d') ", _WorkContext.CompID);


            StringBuilder sb1 = new StringBuilder();
            // The date filters apply to the grouped rows, so @start and @end are compared with the
            // 'yyyy-MM-dd' day text, and both are inclusive.
            sb1.Append(" WHERE 1=1");

            if (!string.IsNullOrWhiteSpace(start))
            {
                sb1.Append(" AND CreateTime>=@start");
            }
            if (!string.IsNullOrWhiteSpace(end))
            {
                sb1.Append(" AND CreateTime<=@end");
            }


            string pageStr = "";
            pageStr = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // Uses the same paging and FOUND_ROWS counting as the sign-in list, but here the total
            // counts days left after the date filter.
            string countSql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " + sb1.ToString() + " " + pageStr + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            var data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MpSignLogStatisticalDto>(countSql, out total, new { start, end });

            return data;

        }
    }
}
