/*
 * Lists, opens and redeems game play records for the current company, and each record can carry
 * prize detail rows. GetByPaged and GetByID read through raw SQL on the read connection, and
 * GetByID also loads the detail rows through the repository. UpdateState and UpdateDetailState
 * stage changes on repositories built over the same unit-of-work contexts, then call Commit once.
 * UpdateDetailState writes off one detail or all pending details of a log. For gift goods of type
 * 1 it lowers the shop's stock and adds a stock change row. It marks the log itself only when no
 * other detail is still pending.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Microsoft.CSharp.RuntimeBinder;
using Luck.Garvetra.Domain.Entities;
using System.Linq.Expressions;
using Omu.ValueInjecter;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service for game logs; every query is scoped to _WorkContext.CompID, and stock queries are
    /// also scoped to _WorkContext.ShopID.
    /// </summary>
    public class MarketingGameLogService : ServiceBase
    {
        //游戏日志
        private readonly IMarketingGameLogRepository _MarketingGameLogRepository;

        //游戏日志明细
        private readonly IMarketingGameDetailRepository _MarketingGameDetailRepository;

        //商品仓储
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        //库存
        private readonly IGoodsStockRepository _GoodsStockRepository;
        //库存明细仓储
        private readonly IGoodsStockChangeLogRepository _GoodsStockChangeLogRepository;


        /// <summary>
        /// All five repositories get the same _UnitOfWork.Context and ReadContext, which lets
        /// UpdateDetailState stage stock, change-log, detail and log updates and settle them with a
        /// single _UnitOfWork.Commit.
        /// </summary>
        public MarketingGameLogService(ChainWorkContext _WorkContext)
               : base(_WorkContext)
        {
            //游戏日志
            _MarketingGameLogRepository = new MarketingGameLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            //游戏日志明细
            _MarketingGameDetailRepository = new MarketingGameDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            //商品
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            //库存仓储
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            //商品库存变动表
            _GoodsStockChangeLogRepository =
                new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

        }

        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="filterDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MarketingGameLogPageOutputDto> GetByPaged(int page, int rows, MarketingGameLogSearchDto filterDto, out int total)
        {
            // Builds a dynamic filter: each non-blank field of filterDto adds one condition, and
            // the anonymous param object below supplies the named values.
            StringBuilder Sql = new StringBuilder();

            // The LEFT JOINs keep a log row even when its game, member card or prize row is
            // missing; those columns then come back null.
            Sql.Append(@"SELECT l.Id,g.GameName,l.CreateTime,m.CardID,m.CardName,p.PrizeName,l.GameLogState,l.GameID 
                         FROM tbl_marketing_game_log l
                         LEFT JOIN tbl_marketing_game g ON g.id = l.GameID
                         LEFT JOIN tbl_member_card m ON l.MemID = m.Id
                         LEFT JOIN tbl_marketing_gameprize p ON l.GamePrizeID = p.id
                         WHERE 1=1 ");

            if (!string.IsNullOrWhiteSpace(filterDto.GameId))
            {
                Sql.Append(" AND g.Id=@GameId ");
            }
            if (!string.IsNullOrWhiteSpace(filterDto.GameName))
            {
                Sql.Append(" AND g.GameName LIKE CONCAT('%',@GameName,'%') ");
            }
            if (!string.IsNullOrWhiteSpace(filterDto.Member))
            {
                // A single Member text matches a partial card name, an exact card number or an
                // exact mobile number.
                Sql.Append(" AND (m.CardName LIKE CONCAT('%',@Member,'%') OR m.CardID=@Member OR m.Mobile=@Member) ");
            }
            // StartTime and EndTime are compared to l.CreateTime as given, and both bounds are
            // inclusive.
            if (!string.IsNullOrWhiteSpace(filterDto.StartTime))
            {
                Sql.Append(" AND l.CreateTime>=@StartTime ");
            }
            if (!string.IsNullOrWhiteSpace(filterDto.EndTime))
            {
                Sql.Append(" AND l.CreateTime<=@EndTime ");
            }
            // The company filter is always applied, and its value is written into the SQL text
            // rather than bound as a parameter.
            Sql.AppendFormat(" AND l.CompID={0} ", _WorkContext.CompID);

            // GameType is added with no blank check, so every query filters on filterDto.GameType.
            Sql.Append(" AND g.GameType=@GameType");

            Sql.Append(" ORDER BY l.CreateTime desc ");

            // Offset is (page - 1) * rows, and page 0 is treated like page 1. For example, page 3
            // with rows 20 gives LIMIT 40,20.
            var sqladd = " LIMIT " + (page == 0 ? 0 : (page - 1) * rows) + "," + rows + "  ";

            // The filtered query is wrapped as derived table tbl so that LIMIT applies after
            // ordering. MySQL's SQL_CALC_FOUND_ROWS with the second statement, SELECT
            // FOUND_ROWS(), returns the row count without the LIMIT, and that count feeds total.
            var sqladd2 = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + Sql.ToString() + ") tbl " + sqladd + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var param = new
            {
                filterDto.GameId,
                filterDto.GameName,
                filterDto.Member,
                filterDto.StartTime,
                filterDto.EndTime,
                filterDto.GameType
            };
            // Reads go to ReadConnectString, not the unit of work, so they see committed data
            // only.
            var _IMySqlDapperRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            return _IMySqlDapperRepository.GetPaged<MarketingGameLogPageOutputDto>(sqladd2, out total, param);
        }

        /// <summary>
        /// 根据记录主键ID查询数据是否存在 限制数量1
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MarketingGameLogPageOutputDto GetByID(string id)
        {
            // The id is escaped with MySqlHelper.EscapeString before being placed inside the
            // quoted literal. This uses the same column list and joins as GetByPaged, but without
            // the company filter in SQL.
            var sql = string.Format(@"SELECT l.Id,g.GameName,l.CreateTime,m.CardID,m.CardName,p.PrizeName,l.GameLogState,l.GameID 
                         FROM tbl_marketing_game_log l
                         LEFT JOIN tbl_marketing_game g ON g.id = l.GameID
                         LEFT JOIN tbl_member_card m ON l.MemID = m.Id
                         LEFT JOIN tbl_marketing_gameprize p ON l.GamePrizeID = p.id
                         WHERE 1 = 1 AND l.Id = '{0}'", id == null ? null : MySqlHelper.EscapeString(id));

            MarketingGameLogPageOutputDto _IMarketingGameLogPageOutputDto = new MySqlDapperRepository(_WorkContext.ReadConnectString).Single<MarketingGameLogPageOutputDto>(sql);

            // Detail rows are loaded only when the header row exists, filtered by the current
            // company and this log's Id; a missing log returns null with no detail query.
            if (_IMarketingGameLogPageOutputDto != null)
            {
                //查询明细
                _IMarketingGameLogPageOutputDto.detailList = _MarketingGameDetailRepository.Get(m => m.CompID == _WorkContext.CompID && m.GameLogID == _IMarketingGameLogPageOutputDto.Id);
            }
            return _IMarketingGameLogPageOutputDto;
        }



        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateState(MarketingGameLogStateDto inputDto)
        {
            ToResultJson resultJson = new ToResultJson();

            var _MarketingGameLog = _MarketingGameLogRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == inputDto.Id);

            //记录验证
            if (_MarketingGameLog == null)
            {
                return new ToResultJson(0, "140001");
            }
            // The deep copy keeps the values from before the edit, so CreateLog can record both
            // before and after.
            var oldData = _MarketingGameLog.DeepCopyByReflect();

            // ValueInjecter's InjectFrom copies same-named, same-typed properties from inputDto
            // onto the tracked entity, so any matching DTO property overwrites the stored value.
            _MarketingGameLog.InjectFrom(inputDto);
            _MarketingGameLogRepository.Update(_MarketingGameLog);

            // Commit's outcome becomes status 1 or 0. That status is passed to CreateLog and
            // chooses the returned code: 000000 on success, 009902 on failure.
            resultJson.status = (_UnitOfWork.Commit() == true) ? 1 : 0;

            CreateLog(oldData, _MarketingGameLog, ActionsType.Edit, I18n.T("游戏营销"), "", (byte)resultJson.status);

            if (resultJson.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更新明细状态
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ToResultJson UpdateDetailState(string Id, int type)
        {
            ToResultJson resultJson = new ToResultJson();
            // IsSave decides whether the parent log's GameLogState is set to 0; only the
            // single-detail path can turn it off.
            bool IsSave = true;
            if (type == 0)
            {
                var _MarketingGameDetail = _MarketingGameDetailRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == Id);
                //记录验证
                if (_MarketingGameDetail == null)
                {
                    return new ToResultJson(0, "140001");
                }
                if (_MarketingGameDetail.WriteOffState == 0)
                {
                    return new ToResultJson(0, "140001", _MarketingGameDetail.GiveGiftName + "已核销");
                }

                // From here Id holds the parent log Id. Both the pending-sibling check and the log
                // update after the branch depend on this reassignment.
                Id = _MarketingGameDetail.GameLogID;

                //更新库存
                GoodsInfo giftInfo = _GoodsInfoRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == _MarketingGameDetail.GiveGiftID && m.IsDelete == 0 && m.IsGift == 1);
                if (giftInfo != null)
                {
                    if (giftInfo.IsShelf == 0)
                    {
                        return new ToResultJson(0, "140001", _MarketingGameDetail.GiveGiftName + "未上架");
                    }

                    // Stock is checked and deducted only for GoodsType 1; other gift types are
                    // marked written off without touching stock.
                    if (giftInfo.GoodsType == 1)
                    {
                        List<GoodsStock> giftStock = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && m.GoodsID == giftInfo.Id && m.ShopID == _WorkContext.ShopID);
                        if (giftStock != null && giftStock.Count > 0)
                        {
                            // Only the first stock row for this company, goods and shop is used.
                            // For example, StockNum 5 and GiveGiftQty 2 leave 3, logged as OldQty
                            // 5, ChangeQty 2, NewQty 3.
                            if (giftStock[0].StockNum < _MarketingGameDetail.GiveGiftQty)
                            {
                                return new ToResultJson(0, "140001", giftInfo.GoodsName + "库存不足");
                            }
                            var vOldQty = giftStock[0].StockNum;
                            giftStock[0].StockNum -= _MarketingGameDetail.GiveGiftQty;
                            _GoodsStockRepository.Update(giftStock[0]);

                            //库存表
                            var _GoodsStockChangeLog = new GoodsStockChangeLog
                            {
                                ActionType = (byte)StockActionType.GameRedeem,
                                Id = IdWorker.Current.nextId(),
                                BatchCode = "",
                                BillCode = "",
                                OldQty = vOldQty,
                                ChangeQty = _MarketingGameDetail.GiveGiftQty,
                                NewQty = giftStock[0].StockNum,
                                ChangeShopID = _WorkContext.ShopID,
                                ShopID = _WorkContext.ShopID,
                                SpecsId = "",
                                Remark = I18n.T("游戏礼品兑换"),
                                CompID = _WorkContext.CompID,
                                GoodsID = giftStock[0].GoodsID,
                                GoodsName = giftStock[0].GoodsName,
                                GoodsCode = giftStock[0].GoodsCode
                            };
                            _GoodsStockChangeLog.Create(_WorkContext.User);
                            _GoodsStockChangeLogRepository.Create(_GoodsStockChangeLog);
                        }
                        else
                        {
                            return new ToResultJson(0, "140001", giftInfo.GoodsName + "没有库存记录");
                        }
                    }

                    // Write-off time is stored as the long value of DateTime.Now.
                    _MarketingGameDetail.WriteOffState = 0;
                    _MarketingGameDetail.WriteOffTime = DateTime.Now.ToLongValue();
                    _MarketingGameDetailRepository.Update(_MarketingGameDetail);
                }
                else
                {
                    return new ToResultJson(0, "140001", _MarketingGameDetail.GiveGiftName + "不存在");
                }
                //核销记录 核销之前
                if (_MarketingGameDetailRepository.GetAll().Where(m => m.CompID == _WorkContext.CompID
                                                                    && m.GameLogID == Id
                                                                    && m.Id != _MarketingGameDetail.Id && m.WriteOffState == 1).Count() > 0)
                {
                    IsSave = false;
                }
                CreateLog(null, _MarketingGameDetail, ActionsType.Edit, I18n.T("核销奖品"), "", (byte)resultJson.status);
            }
            else
            {
                // Only details not yet written off are loaded, so a log whose details are all
                // written off skips the loop and goes straight to setting GameLogState 0.
                List<MarketingGameDetail> detailModel = _MarketingGameDetailRepository.Get(m => m.CompID == _WorkContext.CompID && m.GameLogID == Id && m.WriteOffState != 0);

                if (detailModel != null && detailModel.Count > 0)
                {
                    // Goods and stock rows for all gift ids are fetched in two queries up front,
                    // and the loop matches against them in memory.
                    var giftList = detailModel.Select(m => m.GiveGiftID).ToList();
                    List<GoodsInfo> GoodsInfoList = _GoodsInfoRepository.Get(m => m.CompID == _WorkContext.CompID && giftList.Contains(m.Id) && m.IsGift == 1 && m.IsDelete == 0);
                    List<GoodsStock> GoodsStockInfoList = _GoodsStockRepository.Get(m => m.CompID == _WorkContext.CompID && giftList.Contains(m.GoodsID) && m.ShopID == _WorkContext.ShopID);

                    bool IsResult = false;
                    string results = "";
                    foreach (var item in detailModel)
                    {
                        if (GoodsInfoList.Any(m => m.Id == item.GiveGiftID))
                        {
                            // SingleOrDefault throws if the gift list holds two rows with the same
                            // Id.
                            if (GoodsInfoList.SingleOrDefault(m => m.Id == item.GiveGiftID).IsShelf == 0)
                            {
                                return new ToResultJson(0, "140001", item.GiveGiftName + "未上架");
                            }
                            if (GoodsInfoList.SingleOrDefault(m => m.Id == item.GiveGiftID).GoodsType == 1)
                            {
                                var giftStock = GoodsStockInfoList.SingleOrDefault(m => m.GoodsID == item.GiveGiftID);
                                if (giftStock != null)
                                {
                                    // Once IsResult is true it stays true, so later items get no
                                    // stock deduction but are still marked written off. For
                                    // example, with items A (enough stock), B (short) and C, A is
                                    // deducted, B is reported, and C is not deducted.
                                    if (giftStock.StockNum < item.GiveGiftQty)
                                    {
                                        IsResult = true;
                                        results += item.GiveGiftName + "：库存不足" + "<br/>";
                                    }
                                    if (!IsResult)
                                    {
                                        var vOldQty = giftStock.StockNum;
                                        giftStock.StockNum -= item.GiveGiftQty;
                                        _GoodsStockRepository.Update(giftStock);

                                        //库存表
                                        var _GoodsStockChangeLog = new GoodsStockChangeLog
                                        {
                                            ActionType = (byte)StockActionType.GameRedeem,
                                            Id = IdWorker.Current.nextId(),
                                            BatchCode = "",
                                            BillCode = "",
                                            OldQty = vOldQty,
                                            ChangeQty = item.GiveGiftQty,
                                            NewQty = giftStock.StockNum,
                                            ChangeShopID = _WorkContext.ShopID,
                                            ShopID = _WorkContext.ShopID,
                                            SpecsId = "",
                                            Remark = I18n.T("游戏礼品兑换"),
                                            CompID = _WorkContext.CompID,
                                            GoodsID = giftStock.GoodsID,
                                            GoodsName = giftStock.GoodsName,
                                            GoodsCode = giftStock.GoodsCode
                                        };
                                        _GoodsStockChangeLog.Create(_WorkContext.User);
                                        _GoodsStockChangeLogRepository.Create(_GoodsStockChangeLog);
                                    }
                                }
                                else
                                {
                                    IsResult = true;
                                    results += item.GiveGiftName + "：没有库存记录" + "<br/>";
                                }
                            }
                            // Each matched item is marked written off and updated even when its
                            // stock check failed; the failure is reported after the loop.
                            item.WriteOffState = 0;
                            item.WriteOffTime = DateTime.Now.ToLongValue();
                            _MarketingGameDetailRepository.Update(item);
                        }
                        else
                        {
                            return new ToResultJson(0, "140001", item.GiveGiftName + "不存在");
                        }
                    }
                    // Any stock shortage or missing stock row returns all collected messages,
                    // joined by <br/>, and the method exits before Commit.
                    if (IsResult)
                    {
                        return new ToResultJson(0, "140001", results);
                    }
                }
            }

            // Setting GameLogState to 0 on the parent log happens in the same Commit as the detail
            // and stock changes.
            if (IsSave)
            {
                var _MarketingGameLog = _MarketingGameLogRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == Id);
                if (_MarketingGameLog != null)
                {
                    _MarketingGameLog.GameLogState = 0;
                    _MarketingGameLogRepository.Update(_MarketingGameLog);
                }
            }

            // Every change staged above, whether stock, change log, detail or log, goes through
            // this single Commit, and its result picks the returned code.
            resultJson.status = (_UnitOfWork.Commit() == true) ? 1 : 0;

            if (resultJson.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
    }
}
