/*
 * Produces coupon-issue listings for the current company: an export list built with LINQ and
 * in-memory joins, a paged list of one member's coupons, and a paged coupon-transfer log.
 * GetConponList narrows a deferred send-log query one filter at a time and runs it once. It then
 * bulk-loads member cards, shops, use logs and coupon definitions, matches them per row in memory
 * and fills display strings. The two paged methods build MySQL WHERE fragments and wrap them with
 * SQL_CALC_FOUND_ROWS and LIMIT. They pass the two-statement batch to a Dapper GetPaged that
 * returns the page and sets total.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 优惠券增删改查操作服务类
    /// </summary>
    public partial class ConponSendLogService : ServiceBase
    {
        #region 获取优惠券记录（导出用）

        /// <summary>
        /// 获取优惠券记录（导出用）
        /// </summary>
        /// <param name="model">数据模型</param>
        /// <returns>列表查询结果</returns>
        public List<ConponSendExportDto> GetConponList(ConponSendInputDto model)
        {
            // Every helper service shares _WorkContext, so all lookups below see the same company
            // and connection context.
            var service = new MemCardService(_WorkContext);
            var conponService = new ConponService(_WorkContext);
            var conponLogService = new ConponUseLogService(_WorkContext);
            var shopService = new ShopInfoService(_WorkContext);

            // Untransferred logs are the base set. Each following Where adds to this deferred
            // query, and nothing runs until the ToList further down.
            var conponSendLogs = GetAll().Where(m => m.IsTransferred == (int)ConponTransferredStatus.NotTransferred);
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                // If no card matches CardID, this filter is skipped and logs for every member stay
                // in the set.
                var mc = service.GetByCardID(model.CardID);
                if(mc != null)
                {
                    conponSendLogs = conponSendLogs.Where(m => m.MemID == mc.Id);
                }
            }
            // A bound of zero or less counts as unset. With both bounds set the range is inclusive
            // at each end, and with only one set just that side is checked.
            if (model.SendBTime > 0 && model.SendETime > 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.SendTime >= model.SendBTime && m.SendTime <= model.SendETime);
            }
            else if (model.SendBTime > 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.SendTime >= model.SendBTime);
            }
            else if (model.SendETime > 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.SendTime <= model.SendETime);
            }

            // Use time is filtered the same way as send time: a bound of zero or less is ignored,
            // and the ends are inclusive.
            if (model.UseBTime > 0 && model.UseETime > 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.UseTime >= model.UseBTime && m.UseTime <= model.UseETime);
            }
            else if (model.UseBTime > 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.UseTime >= model.UseBTime);
            }
            else if (model.UseETime > 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.UseTime <= model.UseETime);
            }

            // Only a negative State disables this filter. A State of 0 still filters for rows
            // whose state equals 0.
            if (model.State >= 0)
            {
                conponSendLogs = conponSendLogs.Where(m => m.State == model.State);
            }

            if (!string.IsNullOrWhiteSpace(model.ConponID))
            {
                conponSendLogs = conponSendLogs.Where(m => m.ConponID == model.ConponID);
            }

            if (!string.IsNullOrWhiteSpace(model.ConponName))
            {
                // Coupon definitions are matched by title substring and loaded into memory, so
                // their ids can drive an IN-style Contains filter.
                var dt = conponService.GetAll(true).Where(m=> m.Title.Contains(model.ConponName)).ToList();
                string ids = "";
                foreach (var tmp in dt)
                {
                    ids += tmp.Id+",";
                }
                // The ids are comma-joined and then split back into an array. When no title
                // matches, the split gives a single-element array holding an empty string.
                var conId = ids.TrimEnd(',').Split(',');
                conponSendLogs = conponSendLogs.Where(m => conId.Contains(m.ConponID));

            }
            if (!string.IsNullOrWhiteSpace(model.UseShopID))
            {
                // Use-log rows for the requested shop give the send-log ids that were redeemed
                // there.
                var cus = conponLogService.GetAll().Where(p => p.ShopID == model.UseShopID);
                if (cus != null && cus.Any())
                {
                    var conponSendId = cus.Select(p => p.ConponSendID).ToArray();
                    conponSendLogs = conponSendLogs.Where(m => conponSendId.Contains(m.Id));
                }
                else
                {
                    // No use log for that shop means the filter forces an empty result rather than
                    // being dropped.
                    conponSendLogs = conponSendLogs.Where(m => false);
                }
            }
            if (!string.IsNullOrWhiteSpace(model.MShopID))
            {
                // Member cards whose ShopID equals MShopID give the member ids. If there are none,
                // the result is forced empty in the same way.
                var mc = service.GetAll(true).Where(p => p.ShopID == model.MShopID);
                if (mc!=null && mc.Any())
                {
                    var memId = mc.Select(p => p.Id).ToArray();
                    conponSendLogs = conponSendLogs.Where(m => memId.Contains(m.MemID));
                }
                else
                {
                    conponSendLogs = conponSendLogs.Where(m => false);
                }
            }

            // Rows are ordered newest id first, and vm keeps this order because rows are appended
            // in sequence.
            conponSendLogs = conponSendLogs.OrderByDescending(m => m.Id);

            // The single database round trip for the send logs happens here. Everything after it
            // works on in-memory lists.
            var result = conponSendLogs.ToList();
            var vm = new List<ConponSendExportDto>();
            if (result != null)
            {
                // Coupon ids are de-duplicated, but member ids are not. Both only feed Contains
                // filters, so duplicates do not change which rows are loaded.
                var ids_con = result.Select(p => p.ConponID).Distinct().ToList();
                var ids_mem = result.Select(p => p.MemID).ToList();

                // Member cards are restricted to the current company as well as to the collected
                // member ids.
                var cs = _MemCardRepository.Get(p => ids_mem.Contains(p.Id) && p.CompID == this._WorkContext.CompID, null, true);
                var shops = shopService.GetAll(false);
                // Use logs are fetched by coupon id and later matched per row on ConponSendID, to
                // find the shop where the coupon was used.
                var cls = conponLogService.GetAll().Where(x => ids_con.Contains(x.ConponID)).ToList();

                var con = conponService.GetAll(true).Where(x => ids_con.Contains(x.Id)).ToList();

                // Logs with a blank ConponID are skipped entirely, so vm can hold fewer items than
                // result.
                foreach (var m in result)
                {
                    if (!string.IsNullOrWhiteSpace(m.ConponID))
                    {
                        var c = con.FirstOrDefault(x => x.Id == m.ConponID);
                        var item = new ConponSendExportDto();
                        if (!string.IsNullOrWhiteSpace(m.MemID))
                        {
                            // When the member card is not found, Mobile, CardName and CardID stay
                            // unset on the export row.
                            var mem = cs.FirstOrDefault(p => p.Id == m.MemID);
                            if (mem != null)
                            {
                                item.Mobile = mem.Mobile;
                                item.CardName = mem.CardName;
                                // Deleted cards are still exported, with a marker appended to the
                                // card name.
                                if(mem.IsDelete==1)
                                {
                                    item.CardName = item.CardName + "(已删除)";
                                }
                                item.CardID = mem.CardID;
                            }

                        }
                        // Without a matching coupon definition, Title, EndTimes and ValidTypes
                        // stay unset.
                        if (c != null)
                        {
                            item.Title = (c).Title;
                            // A start at the minimum date value together with an end at the
                            // maximum date value is shown as permanently valid.
                            if ((m.StartTime == DateTime.MinValue.Date.ToShortValue()) && (m.EndTime == DateTime.MaxValue.Date.ToShortValue()))
                            {
                                item.EndTimes = "永久有效";
                                item.ValidTypes = "永久有效";
                            }
                            else
                            {
                                var str = m.StartTime.ToString();
                                if(str == "10101")
                                {
                                    str = "00010101";
                                }
                                // Any start value shorter than nine digits is multiplied by
                                // 1000000, so an eight-digit value gains six trailing zeros before
                                // ToShortDate formats it.
                                if(m.StartTime.ToString().Length<9)
                                {
                                    str = (m.StartTime * 1000000).ToString();
                                }
                                if (m.EndTime.ToString().Length < 9)
                                {
                                    // EndTime is scaled the same way, but written back onto the
                                    // loaded entity instead of into a local variable.
                                    m.EndTime = m.EndTime * 1000000;
                                }
                                item.EndTimes = str.ToShortDate() + " 至 " + m.EndTime.ToString().ToShortDate();
                                // A ValidType outside these three cases leaves ValidTypes unset.
                                if (c.ValidType == (int)ConponValidType.Date)
                                {
                                    item.ValidTypes = "时间范围";
                                }
                                else if (c.ValidType == (int)ConponValidType.SendDay)
                                {
                                    item.ValidTypes = "领券当日起" + c.ValidDays + "天";
                                }
                                else if (c.ValidType == (int)ConponValidType.DayAfterSend)
                                {
                                    item.ValidTypes = "领券次日起" + c.ValidDays + "天";
                                }
                            }
                        }

                        item.ConponCode = m.ConponCode;
                        // Each known use state maps to a label, and the used and partly-used
                        // labels embed the use time. An unrecognised state leaves States unset.
                        if (m.State == (int)ConponUseState.NotUsed)
                        {
                            item.States = "未使用";
                        }
                        else if (m.State == (int)ConponUseState.HaveUsed)
                        {
                            item.States = $"已使用(使用时间:{m.UseTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss")})";
                        }
                        else if (m.State == (int)ConponUseState.PartUsed)
                        {
                            item.States = $"部分使用(使用时间:{m.UseTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss")})";
                        }
                        else if (m.State == (int)ConponUseState.CannotUsed)
                        {
                            item.States = "商家强制作废";
                        }

                        item.SendTimes = m.SendTime.ToString().ToDate();
                        // The use shop is resolved only when a use time exists. It comes from the
                        // first use log whose ConponSendID equals this send log's Id.
                        if (m.UseTime > 0)
                        {
                            item.UseTimes = m.UseTime.ToString().ToDate();
                            var cul = cls.FirstOrDefault(p => p.ConponSendID == m.Id);
                            if (cul != null)
                            {
                                var shop = shops.FirstOrDefault(p => p.Id == cul.ShopID);
                                if (shop != null)
                                {
                                    item.UseShopName = shop.ShopName;
                                }

                            }
                        }
                        else
                        {
                            item.UseTimes = "未使用";
                        }
                        vm.Add(item);
                    }
                }
            }
            return vm;
        }

        #endregion

        /// <summary>
        /// 获取用户优惠券
        /// </summary>
        /// <param name="page">页</param>
        /// <param name="rows">行</param>
        /// <param name="memId">会员Id</param>
        /// <param name="total">总数</param>
        /// <param name="status">卡券状态：0未使用；1未过期；2已使用；3已过期</param>
        /// <returns>分页数据集</returns>
        public List<MemConponSendOutDto> GetMemConponSendPage(int page, int rows, string memId, out int total, int status = 0)
        {
            // A blank member id returns an empty page with total 0 and no query is run.
            if(string.IsNullOrWhiteSpace(memId))
            {
                total = 0;
                return new List<MemConponSendOutDto>();
            }
            StringBuilder strSql = new StringBuilder();

            strSql.Append(" select cs.ConponID,cs.ConponCode,c.Title,c.Category,cs.State,cs.MemID,mc.CardName, ");
            strSql.Append(" mc.CardID,mc.Mobile,cs.SendTime,cs.StartTime,cs.EndTime,c.ValidType,s.ShopName,c.UseType,c.WithUseAmount, ");
            // GoodsName is looked up only for one Category value. Every other category gets an
            // empty string.
            strSql.Append(" (case c.Category when 3 then (select GoodsName from tbl_goods where Id=c.DiscountGoodsCode) else '' end) GoodsName, ");
            // When State is 1, Quota is the sum of ConponQuota over this send log's use logs.
            // Otherwise the stored Quota is returned.
            strSql.Append(" (case cs.State when 1 then (select sum(cul.ConponQuota) from tbl_conpon_use_log cul where cul.ConponSendID=cs.Id) else cs.Quota end) Quota ");
            // LEFT JOINs keep a send log even when its coupon, member card or shop row is missing.
            // Each join also matches CompID, so rows cannot pair across companies.
            strSql.Append(" from tbl_conpon_send_log cs LEFT JOIN tbl_conpon c ON cs.ConponID=c.Id AND cs.CompID=c.CompID ");
            strSql.Append(" LEFT JOIN tbl_member_card mc ON cs.MemID=mc.Id AND cs.CompID=mc.CompID ");
            strSql.Append(" LEFT JOIN tbl_shop s ON cs.ShopID= s.Id AND cs.CompID=s.CompID ");
            // Voided coupons and transferred logs are excluded for every status.
            strSql.Append(" WHERE cs.State!=" + (int)ConponUseState.CannotUsed + " and cs.IsTransferred = "+(int)ConponTransferredStatus.NotTransferred+" ");
            // The company id and enum values are formatted into the SQL text, while the member id
            // travels as the @memId parameter. Status 0 excludes used coupons.
            if (status == 0)//未使用
            {
                strSql.AppendFormat(" and cs.State!={3} and cs.CompID={0} and cs.MemID=@memId ", _WorkContext.CompID, memId, status,(int)ConponUseState.HaveUsed);
            }
            else if (status == 1) //未过期
            {
                // The not-expired test compares EndTime with today's short value, which is taken
                // at the moment the query is built.
                strSql.AppendFormat(" and cs.CompID={0} and cs.MemID=@memId and (cs.EndTime>={2} and cs.State!={3}) ", _WorkContext.CompID, memId,DateTime.Now.ToShortValue(), (int)ConponUseState.HaveUsed);
            }
            else if (status == 2)//已使用
            {
                // Status 2 keeps only coupons in the used state.
                strSql.AppendFormat(" and cs.State={2} and cs.CompID={0} and cs.MemID=@memId ", _WorkContext.CompID, memId, (int)ConponUseState.HaveUsed);
            }
            else if (status == 3)//已过期
            {
                // Status 3 keeps coupons not in the used state whose EndTime is earlier than
                // today's short value.
                strSql.AppendFormat(" and cs.State!={3} and cs.CompID={0} and cs.MemID=@memId and  cs.EndTime<{2}", _WorkContext.CompID, memId, DateTime.Now.ToShortValue(), (int)ConponUseState.HaveUsed);
            }

            // Page 0 and page 1 both start at offset 0. For example, page 3 with 20 rows gives
            // LIMIT 40,20.
            var whereBody = $"ORDER BY SendTime desc LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            // Wrapping the query in a derived table lets ORDER BY use SendTime by its plain name.
            // The second statement's FOUND_ROWS() returns the row count as if LIMIT were absent,
            // which GetPaged uses to set total.
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + strSql.ToString() + ") tbl " + whereBody + " ; SELECT FOUND_ROWS() as total;";

            // This query runs against the read connection string, not the default helper used for
            // the transfer log.
            var repository = new MySqlDapperRepository(this._WorkContext.ReadConnectString);

            return repository.GetPaged<MemConponSendOutDto>(sql, out total, new { memId });
        }

        /// <summary>
        /// 获取转赠优惠券记录
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行</param>
        /// <param name="total">总数</param>
        /// <param name="inputDto">查询参数</param>
        /// <returns>列表查询结果</returns>
        public List<ConponTransferLogDto> GetConponTransferPage(int page, int rows, out int total, ConponTransferLogDto inputDto)
        {
            // total is assigned first because it is an out parameter.
            total = 0;
            StringBuilder strSql = new StringBuilder();
            // Time bounds are formatted into the SQL as quoted literals and are skipped when zero
            // or less.
            if (inputDto.TransferBTime > 0)
            {
                strSql.AppendFormat(" AND o.CreateTime>='{0}' ", inputDto.TransferBTime);
            }
            if (inputDto.TransferETime > 0)
            {
                strSql.AppendFormat(" AND o.CreateTime<='{0}' ", inputDto.TransferETime);
            }

            // One search term matches the sender card by CardID, Mobile, OutCardID or PlateNumber
            // exactly, or by CardName as a substring.
            if (!string.IsNullOrWhiteSpace(inputDto.CardID))
            {
                // 转增人
                strSql.Append(" AND (m.CardID=@CardID OR m.Mobile=@CardID OR m.OutCardID=@CardID OR m.PlateNumber=@CardID OR m.CardName LIKE CONCAT('%',@CardID,'%'))");
            }
            // The receiver side is filtered the same way, using alias t and the @ToCardID
            // parameter.
            if (!string.IsNullOrWhiteSpace(inputDto.ToCardID))
            {
                // 接收人
                strSql.Append(" AND (t.CardID=@ToCardID OR t.Mobile=@ToCardID OR t.OutCardID=@ToCardID OR t.PlateNumber=@ToCardID OR t.CardName LIKE CONCAT('%',@ToCardID,'%'))");
            }
            // The term is compared exactly against either the coupon title or the transferred
            // coupon code.
            if (!string.IsNullOrWhiteSpace(inputDto.ConponCode))
            {
                strSql.Append(" AND (c.Title=@ConponCode or o.ConponCode=@ConponCode) ");
            }

            // When ShopID equals MShopID, the caller may optionally filter by inputDto.ShopID.
            // Otherwise the query is always limited to the context's own shop.
            string shopId = null;
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
                {
                    shopId = inputDto.ShopID;
                    strSql.Append(" AND o.ShopId=@ShopID ");
                }
            }
            else
            {
                shopId = _WorkContext.ShopID;
                strSql.Append(" AND o.ShopId=@ShopID ");
            }

            // The company filter is always applied, so results never span companies.
            strSql.Append(" AND o.CompID=@CompID ");

            // Paging uses the same offset rule as GetMemConponSendPage: page 0 is treated like
            // page 1.
            var whereBody = string.Format(" ORDER BY o.CreateTime desc  LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);

            // WHERE 1=1 lets every appended fragment begin with AND. The send-log join supplies
            // EndTime and Category for the transferred coupon.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS o.Id,m.CardID,m.CardName,t.CardID as ToCardID,t.CardName as ToCardName,c.Title,o.ConponCode,s.EndTime,s.Category,o.CreateTime
 FROM tbl_conpon_transfer_log o
LEFT JOIN tbl_member_card m ON o.MemID=m.Id and o.CompID=m.CompID 
LEFT JOIN tbl_member_card t ON o.ToMemID=t.Id and o.CompID=t.CompID 
LEFT JOIN tbl_conpon c ON o.ConponID=c.Id AND o.CompID=c.CompID 
LEFT JOIN tbl_conpon_send_log s ON o.SendConponID=s.Id AND o.CompID=s.CompID 
 WHERE 1=1 {0} {1}; SELECT FOUND_ROWS() as total;", strSql.ToString(), whereBody);
            // Property names here must match the @ placeholders. ShopID stays null whenever no
            // shop fragment was added, and the company id is passed as a string.
            var param = new
            {
                CardID = inputDto.CardID,
                ToCardID = inputDto.ToCardID,
                ConponCode = inputDto.ConponCode,
                ShopID = shopId,
                CompID = _WorkContext.CompID.ToString()
            };
            // The shared helper instance runs the batch, returns the page and sets total from the
            // FOUND_ROWS statement.
            return _GarvetraDapperHelper.Instance.GetPaged<ConponTransferLogDto>(sql, out total, param);

        }
    }
}
