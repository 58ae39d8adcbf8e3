/*
 * Runs a take-a-number queue for a shop. It issues numbers, lists waiting and past entries,
 * changes an entry's state, counts waiting entries per classify, and sends call and print jobs to
 * configured devices. Most queries are limited to the current business window from GetOperateTime,
 * which turns the configured start and end clock times into two long timestamps that may span
 * midnight. An entry is waiting while Status is 0 and both EatTime and OutTime are 0; setting
 * either time, or setting Status, takes it out of the waiting set. ChowlineOrderSave picks the
 * matching classify with the fewest entries, builds a unique number, and after a successful commit
 * returns ticket data in the shape ChowlineOrderPrint takes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Server.Application;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Repository;
using Luck.Utils.Printer;
using ChowlineOrderTicketDto = Luck.Garvetra.DTO.ChowlineOrderTicketDto;

namespace Luck.Garvetra.Application
{
    public class ChowlineOrderService : BusinessService
    { 
        /// <summary>
        /// Both repositories are built on the base class's unit of work, so a single
        /// _UnitOfWork.Commit persists changes made through either of them.
        /// </summary>
        private readonly IChowlineOrderRepository _IChowlineOrderRepository;
        private readonly IChowlineClassifyRepository _IChowlineClassifyRepository;
        /// <summary>
        /// Opened on the work context's read-log connection string and used for the two paged list
        /// queries below.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperLogHelper;

        /// <param name="_WorkContext">The work context.</param>
        public ChowlineOrderService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _IChowlineOrderRepository = new ChowlineOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IChowlineClassifyRepository = new ChowlineClassifyRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperLogHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadLogConnectString);
        }

        /// <summary> 
        /// 取号系统历史排号列表
        /// </summary>
        /// <param name="param">参数实体</param>
        /// <returns>数据列表</returns>
        public ToResultJson GetHistoryChowlineOrderPage(SearchChowlineOrderDto param)
        { 
            var rj = new ToResultJson();
            int total = 0;
            // History means non-voided entries that already have an eat time or a pass time,
            // limited to the current company.
            string where = " and o.Status=0 and (o.EatTime>0 or o.OutTime>0) and o.CompID=" + _WorkContext.CompID.ToString();

            //查询条件
            if (!string.IsNullOrWhiteSpace(param.Key))
            {
                where += " AND ChowlineNo like @Key";
            }
            // When an OpenId is given, the shop filter is replaced rather than added to, so that
            // user's history spans every shop of the company.
            if (!string.IsNullOrWhiteSpace(param.OpenId))
            {
                where += " AND OpenID=@OpenId";
            }
            else
            {
                where += " AND ShopID='" + _WorkContext.ShopID + "'";
            }
            // Page is 1-based. For example, Page 3 with PageSize 20 gives LIMIT 40, 20.
            string OrderBy = string.Format(" ORDER BY CreateTime desc  LIMIT {0}, {1}  ", (param.Page - 1) * param.PageSize, param.PageSize);
            // SQL_CALC_FOUND_ROWS with FOUND_ROWS() returns the row count as if there were no
            // LIMIT; GetPaged reads that second result into total for allcount.
            string sql = string.Format("SELECT SQL_CALC_FOUND_ROWS o.Id OrderId,o.ChowlineNo,o.ClassifyId,o.CreateTime,o.EatTime,o.OutTime,o.PeopleCount,o.WaitTime  FROM tbl_chowline_order o WHERE 1=1 {0} {1};SELECT FOUND_ROWS() as total;", where, OrderBy);
            // Key is wrapped in % for a substring match. Both parameters are always passed, even
            // when the where clause does not use them.
            var list = _GarvetraDapperLogHelper.Instance.GetPaged<ChowlineOrderHistoryDto>(sql, out total, new { Key = "%" + param.Key + "%", OpenId = param.OpenId });
            rj.status = 1;
            rj.code = "000000";
            rj.data = new { allcount = total, list = list };
            return rj;
        }

        /// <summary>
        /// 运营时间范围
        /// </summary>
        public OperateTimeDto GetOperateTime()
        { 
            // Without a config, or with blank times, the window defaults to the whole current day.
            var start = "00:00";
            var end = "23:59";
            var storeCfg = new ChowlineConfigService(_WorkContext).FindChowlineConfigInfo();
            if (storeCfg != null)
            {
                if (!string.IsNullOrWhiteSpace(storeCfg.StartTime))
                {
                    start = storeCfg.StartTime;
                }
                if (!string.IsNullOrWhiteSpace(storeCfg.EndTime))
                {
                    end = storeCfg.EndTime;
                }
            }
            var strDate = DateTime.Now.Date;
            // Times are expected as "HH:mm"; a part that does not parse becomes 0 through
            // ToInt(0).
            var starthour = start.SplitRemoveEmpty(":")[0].ToInt(0);
            var startmin = start.SplitRemoveEmpty(":")[1].ToInt(0);
            var endhour = end.SplitRemoveEmpty(":")[0].ToInt(0);
            var endmin = end.SplitRemoveEmpty(":")[1].ToInt(0);
            var startTime = strDate.AddHours(starthour).AddMinutes(startmin);
            DateTime endTime;
            // Only an end hour greater than the start hour keeps the end on the same day. Equal
            // hours, for example 09:00 to 09:30, also take the next-day branch.
            if (endhour > starthour)
            {
                endTime = strDate.AddHours(endhour).AddMinutes(endmin);
            }
            else
            {
                endTime = strDate.AddDays(1).AddHours(endhour).AddMinutes(endmin);
            }
            var now = DateTime.Now;
            // For a window that crosses midnight, a moment before yesterday's end still belongs to
            // yesterday's window. With 22:00–02:00 at 01:00, the window becomes yesterday 22:00 to
            // today 02:00. At 03:00 it stays today 22:00 to tomorrow 02:00.
            if (endhour <= starthour)
            {
                var yenddate = endTime.AddDays(-1);
                if (yenddate >= now)
                {
                    startTime = startTime.AddDays(-1);
                    endTime = yenddate;
                }
            }
            // Both bounds use the same ToLongValue form as CreateTime, so callers compare them
            // directly in SQL and LINQ, as start <= CreateTime < end.
            return new OperateTimeDto() { StartTime = startTime.ToLongValue(), EndTime = endTime.ToLongValue() };
        }

        /// <summary> 
        /// 取号系统排号列表
        /// </summary>
        /// <param name="param">参数实体</param>
        /// <returns>数据列表</returns>
        public ToResultJson GetChowlineOrderPage(SearchChowlineOrderListDto param)
        {
            var rj = new ToResultJson();
            int total = 0;
            var et = GetOperateTime();
            var nows = et.StartTime;
            var nowe = et.EndTime;
            // Lists only waiting entries of the company.
            string where = " and o.Status=0 and EatTime=0 and OutTime=0 and o.CompID=" + _WorkContext.CompID.ToString();

            //查询条件
            if (!string.IsNullOrWhiteSpace(param.ClassifyId))
            {
                where += " AND ClassifyId=@ClassifyId";
            }
            where += " AND " + nows + "<=CreateTime and CreateTime<" + nowe;
            
            // Ascending creation time puts the entry that has waited longest first.
            string OrderBy = string.Format(" ORDER BY CreateTime asc  LIMIT {0}, {1}  ", (param.Page - 1) * param.PageSize, param.PageSize);
            string sql = string.Format("SELECT SQL_CALC_FOUND_ROWS o.Id OrderId,o.ChowlineNo,o.PeopleCount,o.WaitTime  FROM tbl_chowline_order o WHERE 1=1 {0} {1};SELECT FOUND_ROWS() as total;", where, OrderBy);
            var list = _GarvetraDapperLogHelper.Instance.GetPaged<ChowlineOrderDto>(sql, out total, new { ClassifyId = param.ClassifyId });
            // WaitTime is replaced by the entry's overall queue position times its per-entry wait.
            // With page 2 and size 10, the first row gets 10 × WaitTime and the next gets 11 ×
            // WaitTime. The very first row of page 1 gets 0.
            var waittime = (param.Page - 1) * param.PageSize;
            foreach (var item in list)
            {
                item.WaitTime = waittime * item.WaitTime;
                waittime += 1;
            }
            rj.status = 1;
            rj.code = "000000";
            // The per-classify counts cover the whole window and ignore param.ClassifyId.
            var countList = ChowlineOrderTotal();
            rj.data = new { allcount = total, list = list, countList = countList };
            return rj;
        }

        /// <summary> 
        /// 更新订单信息（就餐或过号）
        /// </summary>
        /// <param name="orderId">订单号</param>
        /// <param name="optType">操作类型 1就餐 2过号 3作废</param>
        /// <returns>0失败 1成功</returns>
        public ToResultJson ChowlineOrderOptStatus(string orderId, string optType)
        { 
            // The lookup is limited to the current company, so an Id belonging to another company
            // reads as not found.
            var info = _IChowlineOrderRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == orderId);
            var rj = new ToResultJson();
            if (info != null)
            { 
                var olddata = info;
                // Options 1 and 2 set their timestamp without checking the current state, so
                // repeating an option overwrites the earlier time. Any other optType leaves the
                // entity unchanged but is still updated and committed.
                if (optType == "1")
                {
                    info.EatTime = DateTime.Now.ToLongValue();
                }
                else if (optType == "2")
                {
                    info.OutTime = DateTime.Now.ToLongValue();
                }
                else if (optType == "3")
                {
                    // Voiding is refused once the entry has been eaten or passed.
                    if (info.EatTime != 0)
                    {
                        return new ToResultJson(0, "000002", "该号已就餐");
                    }
                    if (info.OutTime != 0)
                    {
                        return new ToResultJson(0, "000002", "该号已过号");
                    }
                    info.Status = 1;
                }
                _IChowlineOrderRepository.Update(info);
                // The returned status comes from the commit result, and CreateLog records that
                // status alongside the before and after entity.
                rj = _UnitOfWork.Commit() ? new ToResultJson(1, "000000") : new ToResultJson(0, "009902");
                CreateLog(olddata, info, ActionsType.Update, "排队状态", "排队状态", (byte)rj.status);
            }
            else
            {
                rj = new ToResultJson() { code = "000001", msg = "信息不存在", status = 0 };
            }
            return rj;
        }

        /// <summary> 
        /// 取号系统批量过号接口
        /// </summary>
        /// <returns>0失败 1成功</returns>
        public ToResultJson ChowlineOrderForOutAll()
        {
            // Marks every waiting entry of the current shop as passed in one statement, with no
            // business-window limit, and reports success regardless of how many rows changed.
            long time = DateTime.Now.ToLongValue();
            string sql = @"update tbl_chowline_order set OutTime='{0}' where CompID={1} and ShopId='{2}' and EatTime=0 and OutTime=0 and Status=0";
            sql = string.Format(sql, time, _WorkContext.CompID, _WorkContext.ShopID);
            _GarvetraDapperWriteHelper.Instance.Update(sql);
            return new ToResultJson(1, "000000", "操作成功");
        }

        /// <summary>
        /// 排队统计
        /// </summary>
        public List<ChowlineOrderCountDto> ChowlineOrderTotal(string ClassifyId = "", long createtime = 0)
        {
            // The ClassifyId parameter is reused to accumulate the extra SQL conditions.
            if (!string.IsNullOrWhiteSpace(ClassifyId))
            {
                ClassifyId = " and ClassifyId='" + ClassifyId + "'";
            }
            // With createtime set, only entries created strictly earlier are counted, which gives
            // the number of waiting entries ahead of the entry created at that time.
            if (createtime > 0)
            {
                ClassifyId += " and CreateTime<" + createtime.ToString();
            }
            var et = GetOperateTime();
            var nows = et.StartTime;
            var nowe = et.EndTime;
            // Counts only waiting entries in the window. A classify with no matching rows has no
            // row in the result at all, so callers fall back to 0.
            string sql = "select ClassifyId,Count(1) Count from tbl_chowline_order where CompID={0} and EatTime=0 and OutTime=0 and Status=0 and {1}<=CreateTime and CreateTime<{2} {3} GROUP BY ClassifyId";
            sql = string.Format(sql, _WorkContext.CompID, nows, nowe, ClassifyId);
            return _IChowlineClassifyRepository.SqlQuery<ChowlineOrderCountDto>(sql);
        }

        /// <summary>
        /// 排队统计_全
        /// </summary>
        public List<ChowlineOrderCountDto> ChowlineOrderTotalAll(string ClassifyId = "")
        {
            if (!string.IsNullOrWhiteSpace(ClassifyId))
            {
                ClassifyId = " and ClassifyId='" + ClassifyId + "'";
            }
            var et = GetOperateTime();
            var nows = et.StartTime;
            var nowe = et.EndTime;
            // Unlike ChowlineOrderTotal, this counts entries in every state within the window.
            // Issuing uses it, so new numbers keep rising after earlier ones are eaten, passed or
            // voided.
            string sql = "select ClassifyId,Count(1) Count from tbl_chowline_order where CompID={0} and {1}<=CreateTime and CreateTime<{2} {3} GROUP BY ClassifyId";
            sql = string.Format(sql, _WorkContext.CompID, nows, nowe, ClassifyId);
            return _IChowlineClassifyRepository.SqlQuery<ChowlineOrderCountDto>(sql);
        }

        /// <summary> 
        /// 取号系统取号接口
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>0失败 1成功</returns>
        public ToResultJson ChowlineOrderSave(ChowlineOrderSaveDto param)
        {
            var rj = new ToResultJson();
            if (param == null)
            {
                return new ToResultJson(0, "000001", "数据格式不正确");
            }
            var et = GetOperateTime();
            var nows = et.StartTime;
            var nowe = et.EndTime;
            var now = DateTime.Now.ToLongValue();
            // The window is half-open: now equal to the end is already outside.
            if (nows > now || now >= nowe)
            {
                return new ToResultJson(0, "000002", "未在营业时间范围内");
            }
            // StringNX sets the per-company key only when it is absent, so a second concurrent
            // issue for the same company is turned away. Each return below this point deletes the
            // key first.
            if (!LuckCache.CacheInstance.StringNX("chowline" + _WorkContext.CompID.ToString(), "1"))
            {
                return new ToResultJson(0, "000002", "取号拥挤，请稍后重试");
            }
            if (!string.IsNullOrWhiteSpace(param.OpenID))
            {
                // A user may hold only one waiting entry per shop in the current window.
                if (_IChowlineOrderRepository.Contains(it => it.OpenID == param.OpenID && nows <= it.CreateTime && it.CreateTime < nowe && it.EatTime == 0 && it.OutTime == 0 && it.Status == 0 && it.CompID == _WorkContext.CompID && it.ShopID == _WorkContext.ShopID))
                {
                    LuckCache.CacheInstance.DeleteStringNX("chowline" + _WorkContext.CompID.ToString());
                    rj.status = 0;
                    rj.code = "000001";
                    rj.msg = "已排过号了";
                    return rj;
                }
            }
            var pcList = new ChowlineClassifyService(_WorkContext).GetAllList(false);
            var classifyCountList = new List<ChowlineOrderCountDto>();
            if (pcList != null && pcList.Any())
            {
                // Counts all entries in the window, whatever their state; this drives both the
                // choice of classify and the numbering.
                var countList = ChowlineOrderTotalAll("");
                foreach (var item in pcList)
                {
                    var count = 0;
                    if (countList != null && countList.Any())
                    {
                        count = countList.FirstOrDefault(it => it.ClassifyId == item.Id)?.Count ?? 0;
                    }
                    // A classify is a candidate only when PeopleCount lies within its inclusive
                    // PeopleMin–PeopleMax range.
                    if (item.PeopleMin <= param.PeopleCount && param.PeopleCount <= item.PeopleMax)
                    {
                        classifyCountList.Add(new ChowlineOrderCountDto { ClassifyId = item.Id, Count = count });
                    }
                }
            }
            if (classifyCountList != null && classifyCountList.Any())
            {
                // OrderBy is stable, so classifies with equal counts keep their pcList order, and
                // the first of them wins.
                classifyCountList = classifyCountList.OrderBy(it => it.Count).ToList();
            }
            else
            {
                LuckCache.CacheInstance.DeleteStringNX("chowline" + _WorkContext.CompID.ToString());
                rj.status = 0;
                rj.code = "000001";
                rj.msg = "没有可匹配规则";
                return rj;
            }
            var classifyCount = classifyCountList.FirstOrDefault(); //取排队人最少的分类
            // The chosen count row was built from a pcList item, so this lookup finds that same
            // classify.
            var classifyInfo = pcList.FirstOrDefault(it => it.Id == classifyCount.ClassifyId);
            var localid = IdWorker.Current.nextId();
            var chowlineNo = string.Empty;
            var i = 0;
            // The number is the classify Tag followed by (Count + i) formatted by PushZero(4).
            // With Count 12, the first candidate uses 13. If that number already exists in the
            // company's current window, 14 is tried, and so on.
            do
            {
                i += 1;
                chowlineNo = classifyInfo.Tag + (classifyCount.Count + i).PushZero(4);
            } while (_IChowlineOrderRepository.Contains(it => it.ChowlineNo == chowlineNo && it.CompID == _WorkContext.CompID && nows <= it.CreateTime && it.CreateTime < nowe));
            var model = new ChowlineOrder()
            {
                Id = localid,
                Name = classifyInfo.Name,
                PeopleMax = classifyInfo.PeopleMax,
                PeopleMin = classifyInfo.PeopleMin,
                WaitTime = classifyInfo.WaitTime,
                ChowlineNo = chowlineNo,
                ClassifyId = classifyInfo.Id,
                CreateTime = DateTime.Now.ToLongValue(),
                EatTime = 0,
                OutTime = 0,
                OpenID = param.OpenID,
                PeopleCount = param.PeopleCount,
                CompID = _WorkContext.CompID,
                ShopID = _WorkContext.ShopID
            };
            _IChowlineOrderRepository.Create(model);
            // The ticket is built only after the new entry is committed; if the commit fails, the
            // response carries status 0 and no data.
            rj.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rj.status == 1)
            {
                var goods = new ChowlineConfigService(_WorkContext).FindChowlineConfigInfo();
                var qrcode = "";
                if (goods != null && goods.IsAutoSeeCode == 1)
                {
                    // rj is replaced by this call's result, so its status and msg carry through to
                    // the response; code and data are overwritten below.
                    rj = new ShopInfoService(_WorkContext).GetShopOrderImg(localid); //读取小票二维码
                    if (rj.status == 1)
                    {
                        qrcode = Convert.ToString(rj.data);
                    }
                }
                // The new entry is already committed and waiting, so this count includes it. That
                // is why BeforeOrderCount subtracts one.
                var countinfoResult = ChowlineOrderTotal(classifyCount.ClassifyId).FirstOrDefault();
                var beforecount = countinfoResult.Count;
                var ticket = new ChowlineOrderTicketDto()
                {
                    OrderId = model.Id,
                    ChowlineNo = model.ChowlineNo,
                    ClassName = classifyInfo.Name,
                    CreateTime = model.CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss"),
                    PeopleCount = model.PeopleCount,
                    ShopName = _WorkContext.ShopName,
                    TicketContent = goods == null ? "" : goods.TicketContent,
                    BeforeOrderCount = beforecount > 0 ? beforecount - 1 : 0,
                    Qrcode = qrcode
                };
                rj.code = "000000";
                rj.data = ticket;
            }

            // Releases the per-company key after either commit outcome.
            LuckCache.CacheInstance.DeleteStringNX("chowline" + _WorkContext.CompID.ToString());
            return rj;
        }

        /// <summary> 
        /// 取号系统取号叫号订单
        /// </summary>
        /// <param name="OrderId">订单Id</param>
        /// <returns>0失败 1成功</returns>
        public ToResultJson ChowlineOrderCallNo(string OrderId)
        {
            var rj = new ToResultJson(1, "000000", "操作成功");
            var pj = new ToResultJson();
            var notion = string.Empty;
            var rpi = new List<PrintInfoDto>();
            // Looked up by Id alone, without a company filter.
            var info = _IChowlineOrderRepository.Find(it => it.Id == OrderId);
            var cfg = new ChowlineConfigService(_WorkContext).FindChowlineConfigInfo();
            // CallInfo holds the configured call targets, which are parsed into PrintInfoDto
            // entries.
            if (cfg != null && !string.IsNullOrWhiteSpace(cfg.CallInfo))
            {
                rpi.AddRange(cfg.CallInfo.ToList<PrintInfoDto>());
            }
            if (rpi != null && rpi.Any())
            {
                // Only equipment whose Classify is 2 is considered for voice calls.
                var equipments = new RestaurantEquipmentService(_WorkContext).GetAllList().Where(it => it.Classify == 2).ToList();
                if (equipments != null && equipments.Any())
                {
                    // The app setting is a format template whose {0} receives the queue number.
                    var voiceContent = Configs.AppSettingsValue("ChowlineForCallModule", "");
                    voiceContent = string.Format(voiceContent, info.ChowlineNo);
                    var broadcastObj = new BroadcastDto
                    {
                        BroadcastType = 1,
                        CallContent = voiceContent
                    };
                    // Each configured entry that matches a device by id gets one voice push. An
                    // entry without a matching device is skipped, unless its id is "100000".
                    foreach (var item in rpi)
                    {
                        var prob = equipments.FirstOrDefault(it => it.Id == item.equipmentid);
                        if (prob != null)
                        {
                            pj = LuckPrinter.PushVoice(new CloudPrinterDto
                            {
                                brand = prob.Brand,
                                copies = 1,
                                voiceCnt = 1,
                                msn = prob.Number,
                                VoiceType = prob.VoiceType
                            }, broadcastObj);
                            // Each push result replaces data only until an entry with id "100000"
                            // has been seen. From then on, data keeps that entry. Status stays 1
                            // whatever the pushes return.
                            if (string.IsNullOrWhiteSpace(notion))
                            {
                                rj.data = pj;
                            }
                        }
                        else if (item.equipmentid == "100000")
                        {
                            notion = item.equipmentid;
                            rj.data = item;
                        }
                    }
                }
            }
            return rj;
        }

        /// <summary> 
        /// 取号系统取号打印小票
        /// </summary>
        /// <returns>0失败 1成功</returns>
        public ToResultJson ChowlineOrderPrint(ChowlineOrderTicketDto ticketObj)
        { 
            var rj = new ToResultJson();
            var rpi = new List<PrintInfoDto>();
            var cfg = new ChowlineConfigService(_WorkContext).FindChowlineConfigInfo();
            if (cfg != null && !string.IsNullOrWhiteSpace(cfg.PrintInfo))
            {
                rpi.AddRange(cfg.PrintInfo.ToList<PrintInfoDto>());
            }
            if (rpi != null && rpi.Any())
            {
                // Only equipment whose Classify is 1 receives printed tickets.
                var equipments = new RestaurantEquipmentService(_WorkContext).GetAllList().Where(it => it.Classify == 1).ToList();
                if (equipments != null && equipments.Any())
                {
                    // The ticket is serialized once and the same JSON is sent to every matched
                    // printer.
                    var requestData = ticketObj.ToJson();
                    foreach (var item in rpi)
                    {
                        var prob = equipments.FirstOrDefault(it => it.Id == item.equipmentid);
                        if (prob != null)
                        {
                            // rj ends up as the result from the last matched printer. If no
                            // printer matched, the default ToResultJson is returned. Copies come
                            // from the config entry, and pageWidth is 32 when TicketSize is 0 and
                            // 46 otherwise.
                            rj = LuckPrinter.CloudPrinter(new CloudPrinterDto
                            {
                                brand = prob.Brand,
                                copies = item.quanity,
                                voiceCnt = 1,
                                msn = prob.Number,
                                line = 1,
                                cut = 0,
                                ticketType = TicketTypeEnum.Ticket,
                                ticket = requestData,
                                VoiceType = prob.VoiceType,
                                pageWidth = prob.TicketSize == 0 ? 32 : 46
                            });
                        }
                    }
                }
            }
            return rj;
        }
        
        #region 微信特有接口
        public ToResultJson WxGetChowlineLogPage(string openid, int page, int pagesize)
        {
            var rj = new ToResultJson();
            // page is turned into a row offset here; for example, page 2 with pagesize 10 gives
            // offset 10.
            page = (page - 1) * pagesize;
            var oet = GetOperateTime();
            // Returns this user's entries across all shops and all dates, with shop and classify
            // names joined in, newest first.
            var sql = @"select a.Id OrderId,a.Status,a.ChowlineNo,a.CreateTime,a.EatTime,a.OutTime,b.ShopName,c.`Name` ClassifyName from tbl_chowline_order a left join tbl_shop b on a.ShopID = b.Id left join tbl_chowline_classify c on a.ClassifyId = c.Id where a.OpenID='{0}' order by a.CreateTime desc LIMIT {1},{2}";
            // The openid is escaped with MySqlHelper.EscapeString before being inlined, and a null
            // becomes an empty string.
            sql = string.Format(sql, global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(openid ?? ""), page, pagesize);
            var list = _GarvetraDapperHelper.Instance.Get<ChowlineOrderLogDto>(sql);
            rj.data = new { list = list, et = oet };
            rj.status = 1;
            return rj;
        }

        /// <summary>
        /// 查询门店取号信息
        /// </summary>
        public ToResultJson WxGetChowlineByShop(string openId)
        {
            var rj = new ToResultJson();
            var data = new ChowlineShopDto();
            var et = GetOperateTime();
            var nows = et.StartTime;
            var nowe = et.EndTime;
            // If the user already holds a waiting entry in the current window, only its OrderId is
            // returned and no shop data is built.
            var info = _IChowlineOrderRepository.Find(it => it.CompID == _WorkContext.CompID && it.OpenID == openId && nows <= it.CreateTime && it.CreateTime < nowe && it.Status == 0 && it.EatTime == 0 && it.OutTime == 0);
            if (info != null)
            {
                data.OrderId = info.Id;
                rj.data = data;
                rj.status = 1;
                return rj;
            }
            // Shop details come from MShopID, not ShopID.
            var shopInfo = new ShopInfoService(_WorkContext).GetByID(_WorkContext.MShopID);
            if (shopInfo == null)
            {
                rj.status = 0;
                rj.msg = "信息不存在";
                return rj;
            }
            data.Address = shopInfo.Address;
            data.Mobile = shopInfo.LinkMobile;
            data.ShopName = shopInfo.ShopName;
            // These bounds apply only when no classifies exist; otherwise they become the lowest
            // PeopleMin and highest PeopleMax across all classifies.
            var pcMin = 1;
            var pcMax = 99;
            var dataList = new List<ChowlineShopItemDto>();
            var pcList = new ChowlineClassifyService(_WorkContext).GetAllList(false);
            if (pcList != null && pcList.Any())
            {
                pcMin = pcList.Select(it => it.PeopleMin).Min();
                pcMax = pcList.Select(it => it.PeopleMax).Max();
                var countList = ChowlineOrderTotal();
                foreach (var item in pcList)
                {
                    var count = 0;
                    if (countList != null && countList.Any())
                    {
                        count = countList.FirstOrDefault(it => it.ClassifyId == item.Id)?.Count ?? 0;
                    }
                    // The estimated wait for a classify is its per-entry wait times its number of
                    // waiting entries; for example, 3 waiting at 5 each gives 15.
                    dataList.Add(new ChowlineShopItemDto { ClassifyName = item.Name, PeopleMax = item.PeopleMax, PeopleMin = item.PeopleMin, Quanity = count, WaitTime = item.WaitTime * count });
                }
            }
            data.Data = dataList;
            data.PeopleMax = pcMax;
            data.PeopleMin = pcMin;
            data.StartTime = nows;
            data.EndTime = nowe;
            rj.data = data;
            rj.status = 1;
            return rj;
        }

        /// <summary>
        /// 查询小票详情
        /// </summary>
        /// <param name="orderId">小票Id</param>  
        public ChowlineOrderDetailDto WxGetChowlineOrderDetail(string orderId)
        {
            var et = GetOperateTime();
            var order = _IChowlineOrderRepository.Find(it => it.Id == orderId);
            var shopInfo = new ShopInfoService(_WorkContext).GetByID(_WorkContext.MShopID);
            // order and shopInfo are used without null checks, so an unknown orderId or shop fails
            // here or below rather than returning an error result.
            var classify = _IChowlineClassifyRepository.Find(it => it.Id == order.ClassifyId);
            // Counts waiting entries in the same classify created before this one, which is the
            // number of entries ahead of it.
            var countList = ChowlineOrderTotal(order.ClassifyId, order.CreateTime);
            var quanity = 0;
            if (countList != null && countList.Any())
            {
                // The query is filtered to one classify, so it yields at most one row.
                quanity = countList.FirstOrDefault().Count;
            }
            var data = new ChowlineOrderDetailDto();
            data.Address = shopInfo.Address;
            data.Mobile = shopInfo.LinkMobile;
            data.Lat = shopInfo.Lat;
            data.Lng = shopInfo.Lng;
            data.ShopName = shopInfo.ShopName;
            data.ChowlineNo = order.ChowlineNo;
            data.OrderId = order.Id;
            data.EatTime = order.EatTime;
            data.OutTime = order.OutTime;
            data.Status = order.Status;
            data.CreateTime = order.CreateTime;
            data.ClassifyName = classify.Name;
            data.Quanity = quanity;
            // The wait estimate is the classify's per-entry wait times the number ahead; for
            // example, 4 ahead at 5 each gives 20.
            data.WaitTime = classify.WaitTime * quanity;
            data.EndTime = et.EndTime;
            data.StartTime = et.StartTime;
            return data;
        }
        #endregion
    }
}
