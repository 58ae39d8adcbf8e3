/*
 * Queries coupon write-off logs for the company in the current work context and shapes them for
 * display or export. Both write-off methods start from GetAll, which limits rows to the context's
 * CompID. They then stack optional filters for card, time range, coupon code, coupon name and
 * shop, and order by descending Id. The paged variant counts matches before paging, while the
 * export returns every match. Each result row gets its card holder, coupon title, coupon code, use
 * time and shop name from the member card repository and from coupon, send log and shop services
 * built on the same work context.
 */
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using System;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 优惠券交易记录
    /// </summary>
    public class ConponUseLogService : ServiceBase
    {
        /// <summary>
        /// 会员卡接口
        /// </summary>
        private readonly IMemCardRepository _MemCardRepository;
        /// <summary>
        /// 优惠券交易记录
        /// </summary>
        private readonly IConponUseLogRepository _ConponUseLogRepository;
        /// <summary>
        /// 优惠券
        /// </summary>
        private readonly IConponInfoRepository _ConponInfoRepository;
        /// <summary>
        /// 优惠券发放记录
        /// </summary>
        private readonly IConponSendLogRepository _ConponSendLogRepository;
        /// <summary>
        /// 会员账户
        /// </summary>
        private readonly IMemberAccountRepository _MemberAccountRepository;
        /// <summary>
        /// dapper
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public ConponUseLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Each repository gets both the write context and the read context of the unit of work
            // from the base class, so all of them share that one unit of work.
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponUseLogRepository = new ConponUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The Dapper helper targets MySQL over the context's read connection string, not the
            // write connection.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        /// <summary>
        /// 核销日志查询
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="model"></param>
        /// <param name="records"></param>
        /// <returns></returns>
        public List<WriteOffConponLogDto> GetWriteOffConponPageList(int pageIndex, int pageSize, out int records, WriteOffConponLogDto model)
        {
            // Helper services are created on each call from the same work context, so they see the
            // same company and shop as this service.
            MemCardService mserver = new MemCardService(_WorkContext);
            ConponService cserver = new ConponService(_WorkContext);
            ConponSendLogService cslserver = new ConponSendLogService(_WorkContext);
            ShopInfoService shopserver = new ShopInfoService(_WorkContext);
            // The query stays deferred while filters are stacked on it; nothing runs against the
            // store until the Count below.
            var consult = GetAll();
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                // If no card matches the CardID, the card filter is skipped and the records of
                // every member remain.
                MemCard mc = mserver.GetByCardID(model.CardID);
                if (mc != null)
                {
                    consult = consult.Where(m => m.MemID == mc.Id);
                }
            }
            // Times are compared as numbers and both bounds are inclusive; a bound of zero or less
            // counts as unset. Example: UseBTime 100 with UseETime 0 keeps only rows whose
            // CreateTime is 100 or later.
            if (model.UseBTime > 0 && model.UseETime > 0)
            {
                consult = consult.Where(m => m.CreateTime >= model.UseBTime && m.CreateTime <= model.UseETime);
            }
            else
            {
                if (model.UseBTime > 0)
                {
                    consult = consult.Where(m => m.CreateTime >= model.UseBTime);
                }
                else if (model.UseETime > 0)
                {
                    consult = consult.Where(m => m.CreateTime <= model.UseETime);
                }
            }
            if (!string.IsNullOrWhiteSpace(model.ConponCode))
            {
                // Only send logs with IsTransferred 0 and an exact code match count; their Ids
                // become the allowed ConponSendID values.
                List<ConponSendLog> sendlist = cslserver.GetAll().Where(m => m.ConponCode == model.ConponCode && m.IsTransferred == 0).ToList();
                string conponids = "";
                foreach (ConponSendLog s in sendlist)
                {
                    conponids += s.Id + ",";
                }
                // The Ids are joined with commas and split again, so send logs A and B yield the
                // array [A, B]. When nothing matched, the split yields a single empty string, and
                // only use logs whose ConponSendID equals it pass.
                string[] ids = conponids.TrimEnd(',').Split(',');
                consult = consult.Where(m => ids.Contains(m.ConponSendID));
            }
            if (!string.IsNullOrWhiteSpace(model.ConponName))
            {
                // Coupon names match by substring, so a ConponName of Spring selects every coupon
                // whose Title contains Spring.
                List<ConponInfo> conponlist = cserver.GetAll(true).Where(m => m.Title.Contains(model.ConponName)).ToList();
                string ConponIds = "";
                foreach (ConponInfo c in conponlist)
                {
                    ConponIds += c.Id + ",";
                }
                string[] ids = ConponIds.TrimEnd(',').Split(',');
                consult = consult.Where(m => ids.Contains(m.ConponID));
            }
            if (!string.IsNullOrWhiteSpace(model.UseShopID))
            {
                // On input, UseShopID holds a shop Id compared with the log's ShopID. On output,
                // the same property carries the shop name.
                consult = consult.Where(m => m.ShopID == model.UseShopID);
            }
            // Staff whose shop differs from the company's main shop see only their own shop's
            // records. The export below applies the same restriction.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                consult = consult.Where(m => m.ShopID == _WorkContext.ShopID);
            }
            // The total is counted after every filter but before paging. It therefore includes
            // rows that are skipped below for an empty ConponID.
            records = consult.Count();
            // Pages are 1-based: pageIndex 3 with pageSize 20 skips 40 rows and takes the next 20.
            consult = consult.OrderByDescending(m => m.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize);
            List<ConponUseLog> llist = consult.ToList();
            List<WriteOffConponLogDto> list = new List<WriteOffConponLogDto>();
            if (llist != null)
            {
                // The page's distinct coupon Ids limit which send logs are fetched for the per-row
                // lookups.
                List<string> ids_con = llist.Select(p => p.ConponID).Distinct().ToList();
                // Member Ids are taken from the paged query, which is evaluated again here rather
                // than read from llist.
                List<string> ids_mem = consult.Select(p => p.MemID).ToList();
                // Members are fetched once for the whole page and restricted to the context's
                // company, so a card from another company never fills a row.
                var memberlist = _MemCardRepository.Get(p => ids_mem.Contains(p.Id) && p.CompID == _WorkContext.CompID);
                var shoplist = shopserver.GetAll(false);
                // Send logs are loaded once, limited to untransferred ones for the page's coupons,
                // and then matched to each row by ConponSendID.
                var slistdata = cslserver.GetAll().Where(p => ids_con.Contains(p.ConponID) && p.IsTransferred == 0).ToList();
                foreach (ConponUseLog m in llist)
                {
                    // A log with an empty ConponID produces no row, so a page can hold fewer than
                    // pageSize entries.
                    if (!string.IsNullOrWhiteSpace(m.ConponID))
                    {
                        // The coupon is looked up one row at a time rather than from a preloaded
                        // list.
                        ConponInfo cinfo = cserver.GetByID(m.ConponID);
                        WriteOffConponLogDto coupon = new WriteOffConponLogDto();
                        if (!string.IsNullOrWhiteSpace(m.MemID))
                        {
                            MemCard info = memberlist.FirstOrDefault(p => p.Id == m.MemID);
                            if (info != null)
                            {
                                coupon.CardName = info.CardName;
                                coupon.MemID = info.Id;
                                coupon.CardID = info.CardID;
                            }
                        }
                        if (cinfo != null)
                        {
                            coupon.ConponName = cinfo.Title;
                        }
                        // Coupon code and use time come from the matching send log, not from the
                        // use log; without a match they stay unset.
                        ConponSendLog cinfos = slistdata.FirstOrDefault(p => p.Id == m.ConponSendID);
                        if (cinfos != null)
                        {
                            coupon.ConponCode = cinfos.ConponCode;
                            coupon.UseTime = cinfos.UseTime;
                        }
                        var shopinfo = shoplist.FirstOrDefault(p => p.Id == m.ShopID);
                        if (shopinfo != null)
                        {
                            // The shop name, not its Id, is written into UseShopID for display.
                            coupon.UseShopID = shopinfo.ShopName;
                        }
                        list.Add(coupon);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 核销日志导出
        /// </summary>
        /// <returns></returns>
        public List<ConponUseLogExportDto> GetWriteOffConponList(WriteOffConponLogDto model)
        {
            // These filters mirror the paged query, so an export returns the same rows as the
            // listing, only unpaged and without a total.
            MemCardService mserver = new MemCardService(_WorkContext);
            ConponService cserver = new ConponService(_WorkContext);
            ConponSendLogService cslserver = new ConponSendLogService(_WorkContext);
            ShopInfoService shopserver = new ShopInfoService(_WorkContext);
            var consult = GetAll();
            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                MemCard mc = mserver.GetByCardID(model.CardID);
                if (mc != null)
                {
                    consult = consult.Where(m => m.MemID == mc.Id);
                }
            }
            if (model.UseBTime > 0 && model.UseETime > 0)
            {
                consult = consult.Where(m => m.CreateTime >= model.UseBTime && m.CreateTime <= model.UseETime);
            }
            else
            {
                if (model.UseBTime > 0)
                {
                    consult = consult.Where(m => m.CreateTime >= model.UseBTime);
                }
                else if (model.UseETime > 0)
                {
                    consult = consult.Where(m => m.CreateTime <= model.UseETime);
                }
            }
            if (!string.IsNullOrWhiteSpace(model.ConponCode))
            {
                List<ConponSendLog> sendlist = cslserver.GetAll().Where(m => m.ConponCode == model.ConponCode && m.IsTransferred == 0).ToList();
                string conponids = "";
                foreach (ConponSendLog s in sendlist)
                {
                    conponids += s.Id + ",";
                }
                string[] ids = conponids.TrimEnd(',').Split(',');
                consult = consult.Where(m => ids.Contains(m.ConponSendID));
            }
            if (!string.IsNullOrWhiteSpace(model.ConponName))
            {
                List<ConponInfo> conponlist = cserver.GetAll(true).Where(m => m.Title.Contains(model.ConponName)).ToList();
                string ConponIds = "";
                foreach (ConponInfo c in conponlist)
                {
                    ConponIds += c.Id + ",";
                }
                string[] ids = ConponIds.TrimEnd(',').Split(',');
                consult = consult.Where(m => ids.Contains(m.ConponID));
            }
            if (!string.IsNullOrWhiteSpace(model.UseShopID))
            {
                consult = consult.Where(m => m.ShopID == model.UseShopID);
            }
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                consult = consult.Where(m => m.ShopID == _WorkContext.ShopID);
            }
            // There is no count or paging here: every matching row is returned in descending Id
            // order.
            consult = consult.OrderByDescending(m => m.Id);
            List<ConponUseLog> llist = consult.ToList();
            List<ConponUseLogExportDto> list = new List<ConponUseLogExportDto>();
            if (llist != null)
            {
                // Member Ids come from the materialized list, and members are restricted to the
                // context's company as in the paged query.
                List<string> ids_mem = llist.Select(p => p.MemID).ToList();
                var memberlist = _MemCardRepository.Get(p => ids_mem.Contains(p.Id) && p.CompID == _WorkContext.CompID);
                var shoplist = shopserver.GetAll(false);
                // Unlike the paged query, send logs are narrowed only to untransferred ones, not
                // to the coupons in the result.
                var slistdata = cslserver.GetAll().Where(p => p.IsTransferred == 0);
                foreach (ConponUseLog m in llist)
                {
                    if (!string.IsNullOrWhiteSpace(m.ConponID))
                    {
                        ConponInfo cinfo = cserver.GetByID(m.ConponID);
                        // MemID is not copied into the export row; only the card name and card
                        // number are filled from the member.
                        ConponUseLogExportDto coupon = new ConponUseLogExportDto();
                        if (!string.IsNullOrWhiteSpace(m.MemID))
                        {
                            MemCard info = memberlist.FirstOrDefault(p => p.Id == m.MemID);
                            if (info != null)
                            {
                                coupon.CardName = info.CardName;
                                coupon.CardID = info.CardID;
                            }
                        }
                        if (cinfo != null)
                        {
                            coupon.ConponName = cinfo.Title;
                        }
                        ConponSendLog cinfos = slistdata.FirstOrDefault(p => p.Id == m.ConponSendID);
                        if (cinfos != null)
                        {
                            coupon.ConponCode = cinfos.ConponCode;
                            coupon.UseTime = cinfos.UseTime;
                        }
                        var shopinfo = shoplist.FirstOrDefault(p => p.Id == m.ShopID);
                        if (shopinfo != null)
                        {
                            coupon.UseShopID = shopinfo.ShopName;
                        }
                        list.Add(coupon);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 显示使用优惠券记录的信息
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">每页条数</param>
        /// <param name="total">总条数</param>
        /// <returns></returns>
        public List<ConponUseLogOutputDto> GetByPaged(int page, int rows, out int total)
        {
            // Paging here is applied after ordering by descending Id, so pages are stable.
            var consult = _ConponUseLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
            // Unlike the write-off queries, this listing applies only the company filter, with no
            // shop restriction.
            total = consult.Count();
            // The projection copies raw Ids and amounts with no name lookups. For example, page 2
            // with 10 rows skips 10 and takes 10.
            var temp = consult.OrderByDescending(p => p.Id).Skip((page - 1) * rows).Take(rows).Select(p => new ConponUseLogOutputDto
            {
                ConponSendID = p.ConponSendID,
                ConponID = p.ConponID,
                MemID = p.MemID,
                OrderID = p.OrderID,
                BillCode = p.BillCode,
                ConponQuota = p.ConponQuota,
                ShopID = p.ShopID
            });
            return temp.ToList();
        }
        /// <summary>
        /// 获取所有工作上下文对应的公司的会员核销日志
        /// </summary>
        /// <returns></returns>
        public IQueryable<ConponUseLog> GetAll()
        {
            // Returns a deferred query, so callers can add filters and paging before it runs; the
            // argument true is passed to the repository unchanged.
            return _ConponUseLogRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
        }
    }
}
