/*
 * Pages through coupon send records that have not been transferred, for the company in the shared
 * work context, and turns each into a display row. The constructor builds every repository on the
 * unit of work's write and read contexts. GetVolumePageList narrows the send-log query with
 * optional filters and counts the matches. It then takes one page, loads the member cards, shops
 * and use logs for that page once, and joins them in memory per row. Each row also gets the
 * coupon's title, a validity text and the name of the shop where it was used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.DTO;
using Luck.Server.Application;

using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Core;
using Luck.Server.Domain;

using Luck.Common.Core;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public partial class ConponSendLogService : ServiceBase
    {
        private readonly IMemCardRepository _MemCardRepository;
        private readonly IConponSendLogRepository _ConponSendLogRepository;
        protected readonly IConponUseLogRepository _ConponUseLogRepository;
        protected readonly IWxCardTicketRepository _WxCardTicketRepository;
        private readonly IConponInfoRepository _ConponInfoRepository;
        private readonly IShopInfoRepository _ShopRepository;
        protected readonly IWxCardTicketUseLogRepository _WxCardTicketUseLogRepository;
        protected readonly IGoodsStockRepository _GoodsStockRepository;
        protected readonly IGoodsInfoRepository _GoodsInfoRepository;
        protected readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;
        private readonly IConponTransferLogRepository _ConponTransferLogRepository;
        /// <summary>
        /// Built on the work context's write connection string; the next helper uses the read
        /// connection string, both for MySql.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private GarvetraDapperHelper _GarvetraReadDapperHelper;
        public ConponSendLogService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Each repository gets both the write context and the read context of the same unit of
            // work, so all of them share its transaction scope.
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponUseLogRepository = new ConponUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCardTicketRepository = new WxCardTicketRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxCardTicketUseLogRepository = new WxCardTicketUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponTransferLogRepository = new ConponTransferLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
            _GarvetraReadDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        /// <summary>
        /// pageIndex is 1-based and records receives the filtered total before paging; model fields
        /// left empty, zero or null add no filter.
        /// </summary>
        public List<ConponSendOutDto> GetVolumePageList(int pageIndex, int pageSize, out int records, ConponSendInputDto model)
        {
            MemCardService _MemCardService = new MemCardService(this._WorkContext);
            ConponService _ConponService = new ConponService(this._WorkContext);
            ConponUseLogService _ConponUseLogService = new ConponUseLogService(this._WorkContext);
            ShopInfoService _ShopInfoService = new ShopInfoService(this._WorkContext);
            // Rows with IsTransferred set are never listed.
            var query = GetAll().Where(m => m.IsTransferred == 0);

            if (!string.IsNullOrWhiteSpace(model.CardID))
            {
                // An unknown card number matches no row, so the result is empty.
                var mc = _MemCardService.GetByCardID(model.CardID);
                if (mc != null)
                {
                    query = query.Where(m => m.MemID == mc.Id);
                }
                else
                {
                    // Forces an empty result while keeping the query composable with the filters
                    // below.
                    query = query.Where(m => false);
                }

            }
            // Both bounds are inclusive when both are positive; a bound of zero or less is treated
            // as absent, so only the other one applies.
            if (model.SendBTime > 0 && model.SendETime > 0)
            {
                query = query.Where(m => m.SendTime >= model.SendBTime && m.SendTime <= model.SendETime);
            }
            else
            {
                if (model.SendBTime > 0)
                {
                    query = query.Where(m => m.SendTime >= model.SendBTime);
                }
                else if (model.SendETime > 0)
                {
                    query = query.Where(m => m.SendTime <= model.SendETime);
                }
            }
            // Use-time bounds follow the same rules as the send-time bounds above.
            if (model.UseBTime > 0 && model.UseETime > 0)
            {
                query = query.Where(m => m.UseTime >= model.UseBTime && m.UseTime <= model.UseETime);
            }
            else
            {
                if (model.UseBTime > 0)
                {
                    query = query.Where(m => m.UseTime >= model.UseBTime);
                }
                else if (model.UseETime > 0)
                {
                    query = query.Where(m => m.UseTime <= model.UseETime);
                }
            }
            // A null or negative State means any state.
            if (model.State != null && model.State >= 0)
            {
                query = query.Where(m => m.State == model.State);
            }
            if (!string.IsNullOrWhiteSpace(model.ConponID))
            {
                query = query.Where(m => m.ConponID == model.ConponID);
            }
            if (!string.IsNullOrWhiteSpace(model.ConponName))
            {
                // Finds every coupon whose title contains the given text, then keeps send rows
                // pointing at one of those coupon ids.
                var cons = _ConponService.GetAll(true).Where(m => m.Title.Contains(model.ConponName)).ToList();
                var ids = "";
                foreach (var c in cons)
                {
                    ids += c.Id + ",";
                }
                // The ids are joined with commas and split again; the trailing comma is trimmed
                // first so the split yields no extra empty id from it.
                var cons_ids = ids.TrimEnd(',').Split(',');
                query = query.Where(m => cons_ids.Contains(m.ConponID));
            }
            if (!string.IsNullOrWhiteSpace(model.UseShopID))
            {
                // Keeps only send rows that have a use log at the given shop; no such log means no
                // rows.
                var culs = _ConponUseLogService.GetAll().Where(p => p.ShopID == model.UseShopID).ToList();
                if (culs != null && culs.Any())
                {
                    var ids = culs.Select(p => p.ConponSendID).ToArray();
                    query = query.Where(m => ids.Contains(m.Id));
                }
                else
                {
                    query = query.Where(m => false);
                }
            }
            if (!string.IsNullOrWhiteSpace(model.MShopID))
            {
                // Keeps only send rows whose member card belongs to the given shop; a shop with no
                // cards yields no rows.
                var mcs = _MemCardService.GetAll(true).Where(p => p.ShopID == model.MShopID);
                if (mcs != null && mcs.Any())
                {
                    var ids = mcs.Select(p => p.Id).ToArray();
                    query = query.Where(m => ids.Contains(m.MemID));
                }
                else
                {
                    query = query.Where(m => false);
                }
            }
            // Counted before Skip/Take, so records is the total across all pages, not the page
            // size.
            records = query.Count();
            // Newest first by Id; for example pageIndex 3 and pageSize 20 skip 40 rows and take
            // the next 20.
            query = query.OrderByDescending(m => m.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize);
            var list = query.ToList();
            List<ConponSendOutDto> models = new List<ConponSendOutDto>();
            if (list != null)
            {
                // Lookups are loaded once for the page rather than once per row; use logs are
                // narrowed by the page's coupon ids and matched by send id below.
                var ids_con = list.Select(p => p.ConponID).Distinct().ToList();
                var ids_mem = list.Select(p => p.MemID).ToList();
                // Member cards are limited to the current company, so a card from another company
                // leaves the member fields unset.
                var cs = _MemCardRepository.Get(p => ids_mem.Contains(p.Id) && p.CompID == _WorkContext.CompID, null, true);
                var shops = _ShopInfoService.GetAll(false);
                var culs = _ConponUseLogService.GetAll().Where(p => ids_con.Contains(p.ConponID)).ToList();
                foreach (var m in query)
                {
                    // Rows without a ConponID are dropped here, so a page can hold fewer DTOs than
                    // pageSize while records still counts them.
                    if (!string.IsNullOrWhiteSpace(m.ConponID))
                    {
                        // The coupon is looked up separately for each row; a missing coupon leaves
                        // Title, validity and IsTransfer unset.
                        var con = _ConponService.GetByID(m.ConponID);
                        ConponSendOutDto dto = new ConponSendOutDto();
                        dto.Id = m.Id;
                        if (!string.IsNullOrWhiteSpace(m.MemID))
                        {
                            var mem = cs.FirstOrDefault(p => p.Id == m.MemID);
                            if (mem != null)
                            {
                                dto.Mobile = mem.Mobile;
                                dto.CardName = mem.CardName;
                                // A card with IsDelete equal to 1 still shows, with a fixed marker
                                // appended to its name.
                                if (mem.IsDelete == 1)
                                {
                                    dto.CardName += "(已删除)";
                                }
                                dto.MemID = mem.Id;
                                dto.CardID = mem.CardID;
                            }
                        }
                        if (con != null)
                        {
                            dto.Title = con.Title;
                            // A range that runs from the minimum date to the maximum date is shown
                            // as a fixed "always valid" text instead of two dates.
                            if (m.StartTime == DateTime.MinValue.Date.ToShortValue() && m.EndTime == DateTime.MaxValue.Date.ToShortValue())
                            {
                                dto.EndTime = "永久有效";
                            }
                            else
                            {
                                // Values with fewer than 9 digits are scaled up by six digits; for
                                // example 12345678 becomes 12345678000000. This changes the loaded
                                // entity's fields in memory before they are formatted.
                                if (m.StartTime.ToString().Length < 9)
                                {
                                    m.StartTime = m.StartTime * 1000000;
                                }
                                if (m.EndTime.ToString().Length < 9)
                                {
                                    m.EndTime = m.EndTime * 1000000;
                                }
                                // Both bounds go through ToShortDate and are joined with a fixed
                                // separator text.
                                dto.EndTime = m.StartTime.ToString().ToShortDate() + " 至 " + m.EndTime.ToString().ToShortDate();
                            }
                            dto.ValidType = con.ValidType;
                        }
                        dto.ConponCode = m.ConponCode;
                        dto.State = m.State;
                        dto.SendTime = m.SendTime;
                        dto.UseTime = m.UseTime;
                        if (con != null)
                        {
                            dto.IsTransfer = con.IsTransfer;
                        }
                        // Only the first use log for this send record is used, and its shop name
                        // is shown when that shop is found among all shops.
                        var cul = culs.FirstOrDefault(p => p.ConponSendID == m.Id);
                        if (cul != null)
                        {
                            var shop = shops.FirstOrDefault(p => p.Id == cul.ShopID);
                            if (shop != null)
                            {
                                dto.UseShopName = shop.ShopName;
                            }
                        }
                        models.Add(dto);
                    }
                }
            }
            // Empty when no row passes the filters or every paged row lacks a ConponID.
            return models;
        }
    }
}
