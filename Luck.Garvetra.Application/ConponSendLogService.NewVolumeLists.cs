/*
 * Coupon send records are checked against their validity windows and queried as filtered lists.
 * CheckConponSendTime tests each record's start and end against either the current date or the
 * current time, choosing between them by the size of the end value. NewGetVolumePageList and
 * NewGetConponList build the same MySQL query over the send, member, coupon, use-log and shop
 * tables. That query is scoped to _WorkContext.CompID, excludes transferred rows and takes the
 * same filters. The first method returns one page plus a total count, and the second returns every
 * row with display labels. EscapeSqlValue is applied to each string filter before it is placed
 * inside quotes.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 优惠券发送记录
    /// </summary>
    public partial class ConponSendLogService : ServiceBase
    {
        /// <summary>
        ///  过期券码显示
        /// </summary>
        /// <param name="conponsendList"></param>
        /// <param name="currentDate"></param>
        /// <param name="currentTime"></param>
        /// <returns></returns>
        public bool CheckConponSendTime(List<ConponSendLog> conponsendList, long currentDate, long currentTime, out string conponName)
        {
            // A null list throws on Count. An empty list skips both checks and returns true with
            // an empty conponName.
            if (conponsendList.Count > 0)
            {
                // An EndTime below 100000000 has at most eight digits and is compared with
                // currentDate; larger values are compared with currentTime. A record fails when
                // the current value is before StartTime or after EndTime, so both ends count as
                // valid.
                if (conponsendList.Any(p => p.EndTime < 100000000 && (p.StartTime > currentDate || p.EndTime < currentDate)))
                {
                    // Despite the out parameter's name, it receives the ConponCode of every
                    // failing date-scale record, joined by ListToString with a full-width comma.
                    conponName = ((List<string>)conponsendList.Where(p => p.EndTime < 100000000 && (p.StartTime > currentDate || p.EndTime < currentDate)).
                        Select(p => p.ConponCode).ToList()).ListToString("，");
                    return false;
                }
                // This is reached only when no date-scale record failed, so a list with failures
                // of both kinds reports only the date-scale codes.
                if (conponsendList.Any(p => p.EndTime >= 100000000 && (p.StartTime > currentTime || p.EndTime < currentTime)))
                {
                    conponName = ((List<string>)conponsendList.Where(p => p.EndTime >= 100000000 && (p.StartTime > currentTime || p.EndTime < currentTime)).
                        Select(p => p.ConponCode).ToList()).ListToString("，");
                    return false;
                }
            }
            // The out parameter must be assigned on every path, so success returns an empty
            // string.
            conponName = string.Empty;
            return true;
        }

        //sql优化
        public List<NewConponSendOutDto> NewGetVolumePageList(int pageIndex, int pageSize, out int records, ConponSendInputDto model)
        {
            var selectsql = new StringBuilder();
            // The inner query normalises times to a 14-digit scale. A StartTime of 10101 together
            // with an EndTime of 99991231 becomes the literal '永久有效'. Otherwise a short EndTime
            // gets '235959' appended and a short StartTime is multiplied by 1000000, so 12345678
            // becomes 12345678235959 and 12345678000000. The outer query then returns EndTime as
            // "end|start" text. SQL_CALC_FOUND_ROWS lets the trailing FOUND_ROWS() count every
            // matching row despite the LIMIT.
            selectsql.AppendFormat(@"SELECT SQL_CALC_FOUND_ROWS tbl.ID,tbl.Mobile,
tbl.CardName,tbl.MemID,tbl.CardID,tbl.Title,
IF(tbl.EndTime='永久有效',tbl.EndTime,CONCAT(CAST(tbl.EndTime AS CHAR),CONCAT('|',CAST(tbl.StartTime AS CHAR)))) as EndTime,tbl.StartTime,tbl.ValidType,tbl.ConponCode,tbl.State,tbl.SendTime,tbl.IsTransfer,tbl.UseShopName,tbl.UseTime  from 
( select  cs.ID,m.Mobile,
IF(m.IsDelete=1,CONCAT(m.CardName,'(已删除)'),m.CardName) as CardName,m.ID as MemID,m.CardID,c.Title,
IF(cs.StartTime=10101 and cs.EndTime=99991231, '永久有效',
IF(cs.EndTime<100000000,CONCAT(CAST(cs.EndTime AS CHAR),'235959'),cs.EndTime))  as EndTime,
IF(cs.StartTime<100000000,cs.StartTime*1000000,cs.StartTime) as StartTime,c.ValidType,
cs.ConponCode,cs.State,cs.SendTime,c.IsTransfer,s.ShopName as UseShopName,cus.CreateTime as UseTime 
from tbl_conpon_send_log as cs 
left join tbl_member_card as m on cs.MemID=m.ID and cs.CompID=m.CompID 
 left join tbl_conpon as c on cs.ConponID=c.ID and cs.CompID=c.CompID
left join tbl_conpon_use_log as cus on cs.ID =cus.ConponSendID and cs.CompID=cus.CompID 
left join tbl_shop as s on s.ID=cus.ShopID and cus.CompID=s.CompID
             where cs.CompID = {0} and cs.IsTransferred=0", _WorkContext.CompID);
            #region 筛选条件
            // Besides matching the card, this drops deleted members, whose names the select would
            // otherwise suffix with '(已删除)'.
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                selectsql.AppendFormat(" and m.CardID='{0}' and m.IsDelete=0", EscapeSqlValue(model.CardID));
            }
            // When both bounds are positive the range is inclusive. When only one bound is
            // positive the range is open on the other side. Null or zero bounds add nothing.
            // Numeric values are formatted straight into the SQL without escaping.
            if (model.SendBTime != null && model.SendBTime > 0 && model.SendETime != null && model.SendETime > 0)
            {
                selectsql.AppendFormat(" and cs.SendTime>={0} and cs.SendTime<={1}", model.SendBTime, model.SendETime);
            }
            else if (model.SendBTime != null && model.SendBTime > 0)
            {
                selectsql.AppendFormat(" and cs.SendTime>={0}", model.SendBTime);
            }
            else if (model.SendETime != null && model.SendETime > 0)
            {
                selectsql.AppendFormat(" and cs.SendTime<={0}", model.SendETime);
            }
            if (model.UseBTime != null && model.UseBTime > 0 && model.UseETime != null && model.UseETime > 0)
            {
                selectsql.AppendFormat(" and cs.UseTime>={0} and cs.UseTime<={1}", model.UseBTime, model.UseETime);
            }
            else if (model.UseBTime != null && model.UseBTime > 0)
            {
                selectsql.AppendFormat(" and cs.UseTime>={0}", model.UseBTime);
            }
            else if (model.UseETime != null && model.UseETime > 0)
            {
                selectsql.AppendFormat(" and cs.UseTime<={0}", model.UseETime);
            }
            // State 0 is a real filter value, and any negative or null State leaves all states
            // included.
            if (model.State != null && model.State >= 0)
            {
                selectsql.AppendFormat(" and cs.State={0}", model.State);
            }
            if (!string.IsNullOrWhiteSpace(model.ConponID))
            {
                selectsql.AppendFormat(" and cs.ConponID='{0}'", EscapeSqlValue(model.ConponID));
            }
            if (!string.IsNullOrWhiteSpace(model.ConponName))
            {
                // EscapeSqlValue leaves % and _ untouched, so those characters in the name act as
                // LIKE wildcards inside the surrounding %…%.
                selectsql.AppendFormat(" and c.Title like'%{0}%'", EscapeSqlValue(model.ConponName));
            }
            // The same UseShopID matches the use log's shop only when a use start time is given.
            if (!string.IsNullOrWhiteSpace(model.UseShopID))//使用门店查询
            {
                if (model.UseBTime != null && model.UseBTime > 0)
                {
                    selectsql.AppendFormat(" and cus.ShopID='{0}'", EscapeSqlValue(model.UseShopID));
                }
            }
            // The same ID matches the send record's shop only when a send start time is given.
            // With neither start time set, UseShopID is ignored, and with both set, both
            // conditions must hold.
            if (!string.IsNullOrWhiteSpace(model.UseShopID))//领取门店查询
            {
                if (model.SendBTime != null && model.SendBTime > 0)
                {
                    selectsql.AppendFormat(" and cs.ShopID='{0}'", EscapeSqlValue(model.UseShopID));
                }
            }
            #endregion
            selectsql.Append(" ORDER BY cs.Id desc  ");
            // Pages are 1-based and index 0 is treated like 1. For example, pageIndex 3 with
            // pageSize 20 gives LIMIT 40, 20.
            selectsql.AppendFormat(" ) as tbl LIMIT {0}, {1} ; SELECT FOUND_ROWS() as total;", pageIndex == 0 ? 0 : (pageIndex - 1) * pageSize, pageSize);
            // The second statement's total is what comes back through records, alongside the page
            // of rows.
            return _GarvetraReadDapperHelper.Instance.GetPaged<NewConponSendOutDto>(selectsql.ToString(), out records);
        }
        public List<NewConponSendExportDto> NewGetConponList(ConponSendInputDto model)
        {
            var memCardService = new MemCardService(_WorkContext);
            var conponService = new ConponService(_WorkContext);
            var conponUseLogService = new ConponUseLogService(_WorkContext);
            var shopService = new ShopInfoService(_WorkContext);
            var selectsql = new StringBuilder();
            // The outer select turns codes into display text. State 0, 1 and 2 map to unused, used
            // and partly used, the last two carrying the use time, and any other state maps to
            // '商家强制作废'. ValidTypes maps ValidType 2 to a time range and 3 to "from the receiving
            // day". Any other ValidType gives "from the next day", each followed by ValidDays. The
            // permanent pair 10101/99991231 overrides all of these.
            selectsql.AppendFormat(@"SELECT  tbl.Mobile,
tbl.CardName,tbl.CardID,tbl.Title,
IF(tbl.EndTime='永久有效',tbl.EndTime,CONCAT(CAST(tbl.EndTime AS CHAR),CONCAT('|',CAST(tbl.StartTime AS CHAR)))) as EndTimes,tbl.StartTime,tbl.ConponCode,
IF(tbl.State=0,'未使用',
IF(tbl.State=1,
CONCAT(CONCAT('已使用(使用时间:',CAST(DATE_FORMAT(tbl.UseTime,'%Y-%m-%d %H:%i:%s') as CHAR),')')),
IF(tbl.State=2,
CONCAT(CONCAT('部分使用(使用时间:',CAST(DATE_FORMAT(tbl.UseTime,'%Y-%m-%d %H:%i:%s') as CHAR),')')),
'商家强制作废'))) as States,
DATE_FORMAT(tbl.SendTime,'%Y-%m-%d %H:%i:%s') as SendTimes,tbl.UseShopName,IF(tbl.UseTime>0,DATE_FORMAT(tbl.UseTime,'%Y-%m-%d %H:%i:%s') ,'未使用') as UseTimes,tbl.ValidTypes
 from 
( select  m.Mobile,
IF(m.IsDelete=1,CONCAT(m.CardName,'(已删除)'),m.CardName) as CardName,m.CardID,c.Title,
IF(cs.StartTime=10101 and cs.EndTime=99991231, '永久有效',
IF(cs.EndTime<100000000,CONCAT(CAST(cs.EndTime AS CHAR),'235959'),cs.EndTime))  as EndTime,
IF(cs.StartTime<100000000,cs.StartTime*1000000,cs.StartTime) as StartTime,
cs.ConponCode,cs.State,cs.SendTime,c.IsTransfer,s.ShopName as UseShopName,cus.CreateTime as UseTime,cs.ID,
IF(cs.StartTime=10101 and cs.EndTime=99991231,'永久有效',
IF(c.ValidType=2,'时间范围',
IF(c.ValidType=3,CONCAT(CONCAT('领券当日起',CAST(c.ValidDays as CHAR),'天')),
CONCAT(CONCAT('领券次日起',CAST(c.ValidDays as CHAR),'天'))
)
)
) as ValidTypes
from tbl_conpon_send_log as cs 
left join tbl_member_card as m on cs.MemID=m.ID and cs.CompID=m.CompID 
 left join tbl_conpon as c on cs.ConponID=c.ID and cs.CompID=c.CompID
 left join tbl_conpon_use_log as cus on cs.ID =cus.ConponSendID and cs.CompID=cus.CompID 
 left join tbl_shop as s on s.ID=cus.ShopID and cus.CompID=s.CompID 
             where cs.CompID = {0} and cs.IsTransferred=0", _WorkContext.CompID);
            #region 筛选条件
            // This filter block matches NewGetVolumePageList's line for line, so the export holds
            // the same rows the page list counts. A change to one must be mirrored in the other.
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                selectsql.AppendFormat(" and m.CardID='{0}' and m.IsDelete=0", EscapeSqlValue(model.CardID));
            }
            if (model.SendBTime != null && model.SendBTime > 0 && model.SendETime != null && model.SendETime > 0)
            {
                selectsql.AppendFormat(" and cs.SendTime>={0} and cs.SendTime<={1}", model.SendBTime, model.SendETime);
            }
            else if (model.SendBTime != null && model.SendBTime > 0)
            {
                selectsql.AppendFormat(" and cs.SendTime>={0}", model.SendBTime);
            }
            else if (model.SendETime != null && model.SendETime > 0)
            {
                selectsql.AppendFormat(" and cs.SendTime<={0}", model.SendETime);
            }
            if (model.UseBTime != null && model.UseBTime > 0 && model.UseETime != null && model.UseETime > 0)
            {
                selectsql.AppendFormat(" and cs.UseTime>={0} and cs.UseTime<={1}", model.UseBTime, model.UseETime);
            }
            else if (model.UseBTime != null && model.UseBTime > 0)
            {
                selectsql.AppendFormat(" and cs.UseTime>={0}", model.UseBTime);
            }
            else if (model.UseETime != null && model.UseETime > 0)
            {
                selectsql.AppendFormat(" and cs.UseTime<={0}", model.UseETime);
            }
            if (model.State != null && model.State >= 0)
            {
                selectsql.AppendFormat(" and cs.State={0}", model.State);
            }
            if (!string.IsNullOrWhiteSpace(model.ConponID))
            {
                selectsql.AppendFormat(" and cs.ConponID='{0}'", EscapeSqlValue(model.ConponID));
            }
            if (!string.IsNullOrWhiteSpace(model.ConponName))
            {
                selectsql.AppendFormat(" and c.Title like'%{0}%'", EscapeSqlValue(model.ConponName));
            }
            if (!string.IsNullOrWhiteSpace(model.UseShopID))//使用门店查询
            {
                if (model.UseBTime != null && model.UseBTime > 0)
                {
                    selectsql.AppendFormat(" and cus.ShopID='{0}'", EscapeSqlValue(model.UseShopID));
                }
            }
            if (!string.IsNullOrWhiteSpace(model.UseShopID))//领取门店查询
            {
                if (model.SendBTime != null && model.SendBTime > 0)
                {
                    selectsql.AppendFormat(" and cs.ShopID='{0}'", EscapeSqlValue(model.UseShopID));
                }
            }
            #endregion
            selectsql.Append(" ORDER BY cs.Id desc  ");
            // There is no LIMIT here, so every filtered row for the company is loaded at once.
            selectsql.Append(" ) as tbl ");
            // Unlike the paged list, this runs through _GarvetraDapperHelper rather than the read
            // helper.
            return _GarvetraDapperHelper.Instance.Get<NewConponSendExportDto>(selectsql.ToString());
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Backslashes are doubled because MySQL treats
        /// a backslash inside a quoted literal as an escape. Without this, a trailing backslash
        /// would swallow the closing quote. Single quotes are doubled so they stay inside the
        /// literal: O'Neil becomes O''Neil and a\ becomes a\\.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
