/*
 * Runs a company's marketing draw games: it lists a member's draw history, reports a member's
 * remaining draws and the prize list, performs one draw, and creates, edits, re-states,
 * soft-deletes and lists game setups. SaveGameLuckDraw first checks the game and the member's
 * allowance. It then builds a weighted pool from prize probabilities, picks a prize, and falls
 * back to the thank-you prize when quotas or goods run out. It stages logs, details, point, money
 * and coupon changes that one _UnitOfWork.Commit writes, because every repository is built in the
 * constructor on the same unit-of-work contexts. Game setups are read through a per-company cache
 * that each successful game write clears.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Redis;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.NPOI;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Web;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Queries here are narrowed by _WorkContext.CompID, and new records are stamped with its
    /// ShopID and user. The class relies on _WorkContext, _UnitOfWork and CreateLog from
    /// ServiceBase.
    /// </summary>
    public class MarketingGameService : ServiceBase
    {
        /// <summary>
        /// Dapper helper on the read connection string; in this class it is used only for the raw
        /// member-level lookup in the draw notification.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// Repositories for game logs, per-log reward details, games, per-member draw counters and
        /// prizes. The constructor binds each of them to the unit of work, so their changes wait
        /// for _UnitOfWork.Commit.
        /// </summary>
        readonly IMarketingGameLogRepository _MarketingGameLogRepository;
        readonly IMarketingGameDetailRepository _MarketingGameDetailRepository;
        readonly IMarketingGameRepository _MarketingGameRepository;
        readonly IMarketingGameMemNumRepository _MarketingGameMemNumRepository;
        readonly IMarketingGamePrizeRepository _MarketingGamePrizeRepository;
        readonly IMoneyLogRepository _MoneyLogRepository;
        readonly IMemberAccountRepository _MemberAccountRepository;
        readonly IPointLogRepository _PointLogRepository;
        readonly IConponInfoRepository _ConponInfoRepository;
        readonly IConponSendLogRepository _ConponSendLogRepository;
        /// <summary>
        /// Goods and stock repositories used by the draw to check and record gift prizes.
        /// </summary>
        protected readonly IGoodsInfoRepository _GoodsInfoRepository;
        protected readonly IGoodsStockRepository _GoodsStockRepository;
        /// <summary>
        /// 获取奖品列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="memId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MarketingGameLogDto> GetGameLuckDrawLogPage(int page, int rows, string memId, long startDate, long endDate, out int total)
        {
            // Builds the inner query; the outer wrapper added below applies paging and counting to
            // it.
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            sbSql.Append(" select Id GameLogID,GameType,GameName,PrizeName,CreateTime,IsWinning ");
            // memId goes through MySqlHelper.EscapeString and is quoted. A null id becomes an
            // empty string, which then matches only rows whose MemID is empty.
            sbSql.AppendFormat(" from tbl_marketing_game_log where CompID={0} and MemID='{1}' ", _WorkContext.CompID, global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(memId ?? string.Empty));
            // Zero or a negative value means no bound on that side. The two dates are longs
            // compared directly with CreateTime and are written into the SQL as numbers.
            if (startDate > 0)
            {
                sbSql.AppendFormat(" and CreateTime>={0} ", startDate);
            }
            if (endDate > 0)
            {
                sbSql.AppendFormat(" and CreateTime<={0} ", endDate);
            }

            sbSql.Append(" order by CreateTime desc "); // 排序

            // Page 0 is treated like page 1; otherwise the offset is (page-1)*rows, so page 3 with
            // 10 rows gives 'LIMIT 20,10'.
            String limit = String.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS makes MySQL keep the number of rows the query would return
            // without LIMIT, and the second statement reads that number back with FOUND_ROWS().
            // The query therefore yields both the page and the full match count that the caller
            // receives as total.
            string strSql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            // Uses a new repository on the read connection string, separate from the unit-of-work
            // contexts that the other methods stage their changes on.
            var mySqlDapper = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            var data = mySqlDapper.GetPaged<MarketingGameLogDto>(strSql, out total);

            return data;
        }

        /// <summary>
        ///  根据id查询游戏抽奖记录
        /// </summary>
        /// <param name="GameLogID"></param>
        /// <returns></returns>
        public MarketingGameLogDetailDto GetGameLuckDrawLogDetail(string GameLogID)
        {
            // The log is looked up within the current company. A missing log, or one with a blank
            // Id, yields a new empty DTO rather than null.
            var info = _MarketingGameLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == GameLogID, true);
            //游戏信息验证
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new MarketingGameLogDetailDto();
            }

            // Loads every reward detail recorded for the log. Each detail maps one-to-one into the
            // DTO list, so a winning draw that gave both money and points shows two entries.
            List<MarketingGameDetail> gameDetailList = _MarketingGameDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.GameLogID == info.Id);

            MarketingGameLogDetailDto dtoGameLog = new MarketingGameLogDetailDto();
            dtoGameLog.GameLogID = info.Id;
            dtoGameLog.GameType = info.GameType;
            dtoGameLog.GameName = info.GameName;
            dtoGameLog.PrizeName = info.PrizeName;
            dtoGameLog.CreateTime = info.CreateTime;
            dtoGameLog.IsWinning = info.IsWinning;
            // The list is always created, so a thank-you log with no details returns an empty list
            // rather than null.
            dtoGameLog.GameDetailList = new List<MarketingGameDetailDto>();
            if (gameDetailList != null && gameDetailList.Any())
            {
                foreach (var item in gameDetailList)
                {
                    MarketingGameDetailDto dtoGameDetail = new MarketingGameDetailDto();
                    dtoGameDetail.GiveMoney = item.GiveMoney;
                    dtoGameDetail.GivePoint = item.GivePoint;
                    dtoGameDetail.GiveConponName = item.GiveConponName;
                    dtoGameDetail.GiveConponQty = item.GiveConponQty;
                    dtoGameDetail.GiveGiftName = item.GiveGiftName;
                    dtoGameDetail.GiveGiftQty = item.GiveGiftQty;
                    dtoGameDetail.WriteOffState = item.WriteOffState;
                    dtoGameDetail.WriteOffTime = item.WriteOffTime;
                    dtoGameDetail.GiveType = item.GiveType;
                    dtoGameLog.GameDetailList.Add(dtoGameDetail);
                }
            }
            return dtoGameLog;
        }

        /// <summary>
        /// 获取抽奖奖品列表
        /// </summary>
        /// <param name="GameID"></param>
        /// <param name="MemID"></param>
        /// <returns></returns>
        public ToResultJson GetGameLuckDrawInfo(string GameID, string MemID)
        {
            // Deleted games (IsDelete not 0) count as missing and return error 009905.
            var gameInfo = _MarketingGameRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == GameID, true);
            //游戏信息验证
            if (gameInfo == null || string.IsNullOrWhiteSpace(gameInfo.Id))
            {
                return new ToResultJson(0, "009905", "游戏活动信息不存在");
            }

            // Loads the logs of every member for this game. The member filters below use it for
            // the member's own count, and the cap check near the end uses its full count.
            var gameLogs = _MarketingGameLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GameID == gameInfo.Id);
            MarketingGameDto dtoGame = new MarketingGameDto();
            dtoGame.GameID = gameInfo.Id;
            dtoGame.GameState = gameInfo.GameState;
            dtoGame.GameName = gameInfo.GameName;
            dtoGame.GameType = gameInfo.GameType;
            dtoGame.StartTime = gameInfo.StartTime;
            dtoGame.EndTime = gameInfo.EndTime;
            dtoGame.SponsorExplain = gameInfo.SponsorExplain;
            dtoGame.RuleExplain = gameInfo.RuleExplain;
            dtoGame.LuckDrawType = gameInfo.LuckDrawType;
            dtoGame.LuckDrawLimit = gameInfo.LuckDrawLimit;
            dtoGame.LuckDrawNum = gameInfo.LuckDrawNum;

            // LuckDrawType chooses how the remaining chances (Qty) are worked out. Type 0 caps the
            // member's lifetime draws at LuckDrawLimit and type 1 caps today's draws at
            // LuckDrawLimit. Type 2 caps lifetime draws at LuckDrawNum, types 3 and 4 read a
            // stored per-member counter, and any other type gets 0.
            if (gameInfo.LuckDrawType == 0)
            {
                //团队抽奖机会次数
                int luckDrawCount = 0;
                if (gameLogs != null && gameLogs.Any())
                {
                    luckDrawCount = gameLogs.Where(p => p.MemID == MemID).Count();
                }
                // Qty never goes negative: with LuckDrawLimit 3 and one log Qty is 2, while with
                // five logs it is 0.
                if (Convert.ToInt32(dtoGame.LuckDrawLimit) <= luckDrawCount)
                {
                    dtoGame.Qty = 0;
                }
                else
                {
                    dtoGame.Qty = Convert.ToInt32(dtoGame.LuckDrawLimit) - luckDrawCount;
                }
            }
            else if (gameInfo.LuckDrawType == 1)
            {
                //每天的抽奖机会次数
                int luckDrawCount = 0;
                if (gameLogs != null && gameLogs.Any())
                {
                    // 获取当天的短日期格式，并拼接当天零点的字符串
                    var start = DateTimeExtension.ToShortValue(DateTime.Now).ToString() + "000000";
                    // start and end are today's short value with '000000' and '235959' appended,
                    // parsed as longs and compared with CreateTime. Only this member's logs
                    // created between those two bounds count toward today's limit.
                    var end = DateTimeExtension.ToShortValue(DateTime.Now).ToString() + "235959";
                    // 获取当天的GameLogs集合
                    var todayLogs = gameLogs.Where(p => p.MemID == MemID && p.CreateTime >= long.Parse(start) && p.CreateTime <= long.Parse(end));

                    luckDrawCount = todayLogs.Count();

                }

                if (Convert.ToInt32(dtoGame.LuckDrawLimit) <= luckDrawCount)
                {
                    dtoGame.Qty = 0;
                }
                else
                {
                    dtoGame.Qty = Convert.ToInt32(dtoGame.LuckDrawLimit) - luckDrawCount;
                }
            }
            else if (gameInfo.LuckDrawType == 2)
            {
                //次数
                int luckDrawCount = 0;
                // Here the cap is LuckDrawNum, not LuckDrawLimit. SaveGameLuckDraw uses
                // LuckDrawLimit for this type as the point cost of one draw.
                if (gameLogs != null && gameLogs.Any())
                {
                    luckDrawCount = gameLogs.Where(p => p.MemID == MemID).Count();
                }
                if (Convert.ToInt32(dtoGame.LuckDrawNum) <= luckDrawCount)
                {
                    dtoGame.Qty = 0;
                }
                else
                {
                    dtoGame.Qty = Convert.ToInt32(dtoGame.LuckDrawNum) - luckDrawCount;
                }
            }
            else if (gameInfo.LuckDrawType == 3 || gameInfo.LuckDrawType == 4)
            {
                dtoGame.Qty = 0;
                // Types 3 and 4 derive nothing from logs: Qty comes from the member's counter row
                // for this game. If there is no row, or the row has a blank Id, Qty stays 0.
                var gameMemNum = _MarketingGameMemNumRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == MemID && p.GameID == gameInfo.Id, true);
                if (gameMemNum != null && !string.IsNullOrWhiteSpace(gameMemNum.Id))
                {
                    dtoGame.Qty = gameMemNum.Qty;
                }
            }
            else
            {
                dtoGame.Qty = 0;
            }

            //判断限制
            if (gameInfo.IsLuckyDrawNum == 1 && gameLogs != null && gameLogs.Any() && gameLogs.Count() >= gameInfo.LuckyDrawNum)
            {
                // When a total cap is on (IsLuckyDrawNum 1) and all members together have drawn
                // LuckyDrawNum times or more, the game is reported with state 2 whatever its
                // stored state. With LuckyDrawNum 50 and 50 logs, the state becomes 2.
                dtoGame.GameState = 2;
            }
            dtoGame.MarketingGamePrizeList = new List<MarketingGamePrizeDto>();
            // Prizes are ordered by PrizeType descending before mapping, and only the Id, type and
            // name of each prize are copied into the DTO.
            var prizeList = _MarketingGamePrizeRepository.Get(p => p.CompID == _WorkContext.CompID && p.GameID == gameInfo.Id);
            if (prizeList != null && prizeList.Any())
            {
                // 排序
                prizeList = prizeList.OrderByDescending(p => p.PrizeType).ToList();
                foreach (var item in prizeList)
                {
                    MarketingGamePrizeDto dtoPrize = new MarketingGamePrizeDto();
                    dtoPrize.GamePrizeID = item.Id;
                    dtoPrize.PrizeType = item.PrizeType;
                    dtoPrize.PrizeName = item.PrizeName;

                    dtoGame.MarketingGamePrizeList.Add(dtoPrize);
                }
            }

            // Success returns status 1 with code 000000 and the DTO. The failures above use status
            // 0 with code 009905 and a message.
            return new ToResultJson(1, "000000", "", dtoGame);
        }

        /// <summary>
        ///  保存游戏抽奖记录
        /// </summary>
        /// <param name="GameID"></param>
        /// <param name="MemID"></param>
        /// <returns></returns>
        public ToResultJson SaveGameLuckDraw(string GameID, string MemID)
        {
            // Only its status field is used, to hold the result of whichever commit runs.
            ToResultJson result = new ToResultJson();

            try
            {
                // date is taken once so the point log, the winning log, coupon sends and the
                // notification share one timestamp; thank-you logs take a fresh DateTime.Now
                // instead.
                DateTime date = DateTime.Now;
                // The member is looked up by MemID, and memCard.Id is used for every later lookup
                // and record.
                MemCard memCard = new MemCardService(_WorkContext).GetByID(MemID);
                if (memCard == null)
                {
                    return new ToResultJson(0, "009905", "会员信息不存在");
                }
                // The account may be null. It is checked only where a branch needs it: at the
                // type-2 point check, and before money or points are added to it.
                var memAccount = new MemberAccountService(_WorkContext).GetByMemID(memCard.Id);
                var gameInfo = _MarketingGameRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == GameID, true);
                //游戏信息验证
                if (gameInfo == null || string.IsNullOrWhiteSpace(gameInfo.Id))
                {
                    return new ToResultJson(0, "009905", "游戏活动信息不存在");
                }
                // Logs are loaded before this draw's log is created, so every count below excludes
                // the current draw.
                var gameLogs = _MarketingGameLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GameID == gameInfo.Id);

                // Only state 1 accepts draws; any other state returns the 'ended' message.
                if (gameInfo.GameState != 1)
                {
                    return new ToResultJson(0, "009905", "游戏活动已结束");
                }

                // This is the same total cap as in GetGameLuckDrawInfo: once all members' logs
                // reach LuckyDrawNum, the draw is refused.
                if (gameInfo.IsLuckyDrawNum == 1 && gameLogs != null && gameLogs.Any() && gameLogs.Count() >= gameInfo.LuckyDrawNum)
                {
                    return new ToResultJson(0, "009905", "游戏活动已结束");
                }
                long nowTime = DateTimeExtension.ToLongValue(DateTime.Now);
                // StartTime and EndTime are compared with ToLongValue of now. The window includes
                // both ends, and anything outside it is refused.
                if (gameInfo.StartTime > nowTime || gameInfo.EndTime < nowTime)
                {
                    return new ToResultJson(0, "009905", "游戏活动未开启或已过期");
                }

                // The per-type allowance checks mirror GetGameLuckDrawInfo: a member already at
                // the cap is refused. A draw therefore goes ahead only when the Qty reported there
                // would be at least 1.
                if (gameInfo.LuckDrawType == 0)
                {
                    //团队抽奖机会次数
                    int luckDrawCount = 0;
                    if (gameLogs != null && gameLogs.Any())
                    {
                        luckDrawCount = gameLogs.Where(p => p.MemID == memCard.Id).Count();
                    }
                    if (Convert.ToInt32(gameInfo.LuckDrawLimit) <= luckDrawCount)
                    {
                        return new ToResultJson(0, "009905", "您的抽奖次数不足");
                    }
                }
                else if (gameInfo.LuckDrawType == 1)
                {
                    //每天的抽奖机会次数
                    int luckDrawCount = 0;
                    if (gameLogs != null && gameLogs.Any())
                    {
                        // Uses the same day bounds as GetGameLuckDrawInfo: this member's draws
                        // today must stay below LuckDrawLimit.
                        string start = DateTimeExtension.ToShortValue(DateTime.Now).ToString() + "000000";
                        string end = DateTimeExtension.ToShortValue(DateTime.Now).ToString() + "235959";
                        luckDrawCount = gameLogs.Where(p => p.MemID == memCard.Id && p.CreateTime >= long.Parse(start) && p.CreateTime <= long.Parse(end)).Count();
                    }
                    if (Convert.ToInt32(gameInfo.LuckDrawLimit) <= luckDrawCount)
                    {
                        return new ToResultJson(0, "009905", "今日抽奖次数不足");
                    }
                }
                else if (gameInfo.LuckDrawType == 2)
                {
                    //次数
                    int luckDrawCount = 0;
                    if (gameLogs != null && gameLogs.Any())
                    {
                        luckDrawCount = gameLogs.Where(p => p.MemID == memCard.Id).Count();
                    }
                    if (Convert.ToInt32(gameInfo.LuckDrawNum) <= luckDrawCount)
                    {
                        return new ToResultJson(0, "009905", "您的抽奖次数不足");
                    }

                    // For type 2, LuckDrawLimit is the point cost of one draw. A member with 80
                    // points and a cost of 100 is refused, while one with 150 points pays 100 and
                    // keeps 50.
                    if (memAccount == null || string.IsNullOrWhiteSpace(memAccount.Id))
                    {
                        return new ToResultJson(0, "009905", "您的积分不足");
                    }

                    if (memAccount.Point < gameInfo.LuckDrawLimit)
                    {
                        return new ToResultJson(0, "009905", "您的积分不足");
                    }

                    // 插入积分扣除记录
                    var pointLog = new PointLog();
                    // The deduction log records start, change and end points, with ChangePoint as
                    // the negated cost. A cost of 100 against 150 points gives a change of -100
                    // and an end of 50.
                    pointLog.Id = IdWorker.Current.nextId();
                    pointLog.BillCode = string.Empty;
                    pointLog.MemID = memCard.Id;
                    pointLog.StartPoint = memAccount.Point;
                    pointLog.ChangePoint = gameInfo.LuckDrawLimit * (-1);
                    pointLog.EndPoint = memAccount.Point - gameInfo.LuckDrawLimit;
                    pointLog.PointType = (byte)PointType.游戏抽奖扣减积分;
                    pointLog.ChangeInfo = ("游戏抽奖扣减积分").T();
                    pointLog.CreateTime = DateTimeExtension.ToLongValue(date);
                    pointLog.CompID = _WorkContext.CompID;
                    pointLog.ShopID = _WorkContext.ShopID;
                    pointLog.CreateUid = _WorkContext.User.UID;
                    _PointLogRepository.Create(pointLog);

                    // The account is updated before the prize is picked. Every later path that
                    // commits, thank-you results included, also saves this deduction, while the
                    // 'service error' returns skip Commit.
                    memAccount.Point = memAccount.Point - gameInfo.LuckDrawLimit;
                    _MemberAccountRepository.Update(memAccount);
                }
                else if (gameInfo.LuckDrawType == 3 || gameInfo.LuckDrawType == 4)
                {
                    // Types 3 and 4 need a stored counter above zero. The counter is only
                    // decreased further down, after a prize has been picked.
                    var gameMemNum = _MarketingGameMemNumRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memCard.Id && p.GameID == gameInfo.Id, true);
                    if (gameMemNum == null || gameMemNum.Qty <= 0)
                    {
                        return new ToResultJson(0, "009905", "您的抽奖次数不足");
                    }

                }
                var prizeList = _MarketingGamePrizeRepository.Get(p => p.CompID == _WorkContext.CompID && p.GameID == gameInfo.Id);
                // 奖池
                List<GameLuckDrawPrizeDto> gameLuckDrawPrizes = new List<GameLuckDrawPrizeDto>();

                //循环概率进入奖池
                foreach (var item in prizeList)
                {
                    // Each prize adds Probability×1000 entries to the pool, so weights follow the
                    // probabilities. With probabilities 10 and 90 the pool holds 10000 and 90000
                    // entries, and a prize at 0.0004 rounds to 0 entries. Create and Update
                    // require the probabilities to sum to 100, which gives about 100000 entries.
                    int perc_ = Convert.ToInt32(item.Probability * 1000);
                    for (int i = 1; i <= perc_; i++)
                    {
                        GameLuckDrawPrizeDto gameLuckDraw = new GameLuckDrawPrizeDto();
                        gameLuckDraw.guid = Guid.NewGuid().ToString("N");
                        gameLuckDraw.GamePrizeID = item.Id;
                        gameLuckDrawPrizes.Add(gameLuckDraw);
                    }
                }
                // With IsWinningNum 1, a member who already has WinningNum winning logs in this
                // game gets an emptied pool, which forces the thank-you prize below. With
                // WinningNum 2, every draw after the second win is a thank-you.
                if (gameInfo.IsWinningNum == 1)
                {
                    var isWinningNumLogs = gameLogs.Where(p => p.MemID == memCard.Id && p.IsWinning == 1);
                    if (isWinningNumLogs != null && isWinningNumLogs.Any() && isWinningNumLogs.Count() >= gameInfo.WinningNum)
                    {
                        gameLuckDrawPrizes.Clear();
                    }
                }

                // end1 is Count-1, floored at 0. An empty pool therefore calls Random.Next(0, 0),
                // which returns 0 instead of throwing.
                int end1 = (gameLuckDrawPrizes.Count() - 1) < 0 ? 0 : (gameLuckDrawPrizes.Count() - 1);
                Random random = new Random();
                int dtoIndex = random.Next(0, end1);

                // Sorting by the entries' random GUIDs shuffles the pool after the index was
                // drawn, so the index lands on a random entry of the shuffled order.
                gameLuckDrawPrizes = gameLuckDrawPrizes.OrderByDescending(p => p.guid).ToList();

                //判断是否中奖
                GameLuckDrawPrizeDto dtomodel = new GameLuckDrawPrizeDto();
                // The pool is empty when no prize's probability rounds to an entry or when the
                // winning cap cleared it. The draw then takes the game's thank-you prize; a game
                // without one ends with 'service error' and no commit.
                if (gameLuckDrawPrizes == null || !gameLuckDrawPrizes.Any())
                {
                    var gamePrizeListDtoModel = prizeList.FirstOrDefault(p => p.PrizeType == (byte)PrizeType.谢谢参与);
                    if (gamePrizeListDtoModel != null)
                    {
                        dtomodel.guid = Guid.NewGuid().ToString("N");
                        dtomodel.GamePrizeID = gamePrizeListDtoModel.Id;
                    }
                    else
                    {
                        return new ToResultJson(0, "009905", "服务异常");
                    }
                }
                else
                {
                    dtomodel = gameLuckDrawPrizes[dtoIndex];
                    if (dtomodel == null)
                    {
                        var gamePrizeListDtoModel = prizeList.FirstOrDefault(p => p.PrizeType == (byte)PrizeType.谢谢参与);
                        if (gamePrizeListDtoModel != null)
                        {
                            dtomodel.guid = Guid.NewGuid().ToString("N");
                            dtomodel.GamePrizeID = gamePrizeListDtoModel.Id;
                        }
                        else
                        {
                            return new ToResultJson(0, "009905", "服务异常");
                        }
                    }
                }
                // Collects the text of each reward given, such as '5.00余额,', for the category
                // template's PrizeName.
                System.Text.StringBuilder gameDetailName = new System.Text.StringBuilder();

                //判断是否中奖
                var gpmodel = prizeList.FirstOrDefault(p => p.Id == dtomodel.GamePrizeID);


                // Types 3 and 4 spend one stored chance on every draw that reaches this point,
                // thank-you results included. The counter never goes below 0.
                if (gameInfo.LuckDrawType == 3 || gameInfo.LuckDrawType == 4)
                {
                    //减少抽奖机会
                    var gameMemNum = _MarketingGameMemNumRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memCard.Id && p.GameID == gameInfo.Id, true);
                    if (gameMemNum.Qty - 1 < 0)
                    {
                        gameMemNum.Qty = 0;
                    }
                    else
                    {
                        gameMemNum.Qty = gameMemNum.Qty - 1;
                    }
                    _MarketingGameMemNumRepository.Update(gameMemNum);
                }
                // A thank-you pick writes a non-winning log (IsWinning 0). It commits together
                // with any point deduction or counter change staged earlier.
                if (gpmodel.PrizeType == (byte)PrizeType.谢谢参与)
                {
                    var gameLog = new MarketingGameLog();
                    gameLog.Id = IdWorker.Current.nextId();
                    gameLog.GameID = gameInfo.Id;
                    gameLog.GameType = gameInfo.GameType;
                    gameLog.GameName = gameInfo.GameName;
                    gameLog.GamePrizeID = gpmodel.Id;
                    gameLog.PrizeName = gpmodel.PrizeName;
                    gameLog.MemID = memCard.Id; ;
                    gameLog.IsWinning = 0;
                    gameLog.GameLogState = 0;
                    gameLog.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
                    gameLog.CompID = _WorkContext.CompID;
                    _MarketingGameLogRepository.Create(gameLog);
                    // Commit's result becomes the status. On success the caller gets Status 0 with
                    // the thank-you name; otherwise it gets code 009902.
                    result.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (result.status == 1)
                    {
                        var obj = new { Status = 0, PrizeName = gameLog.PrizeName };
                        return new ToResultJson(1, "000000", "抽奖成功", obj);
                    }
                    else
                    {
                        return new ToResultJson(0, "009902");
                    }

                }

                //判断中奖数
                int gpmodelCount = gameLogs.Where(p => p.GamePrizeID == gpmodel.Id).Count();
                // A PrizeNum above 0 is the total number of times this prize may be won across all
                // members, and logs already naming the prize count toward it. With PrizeNum 5 and
                // five such logs, this draw is logged as a thank-you instead.
                if (gpmodel.PrizeNum > 0 && gpmodelCount >= gpmodel.PrizeNum)
                {
                    var gamePrizeInfo = prizeList.FirstOrDefault(p => p.PrizeType == (byte)PrizeType.谢谢参与);
                    if (gamePrizeInfo == null)
                    {
                        return new ToResultJson(0, "009905", "服务异常");
                    }
                    // The thank-you prize is looked up again by its own Id, so gamePrizeInfoModel
                    // is the same entry as gamePrizeInfo.
                    var gamePrizeInfoModel = prizeList.FirstOrDefault(p => p.Id == gamePrizeInfo.Id);
                    var gameLog = new MarketingGameLog();
                    gameLog.Id = IdWorker.Current.nextId();
                    gameLog.GameID = gameInfo.Id;
                    gameLog.GameType = gameInfo.GameType;
                    gameLog.GameName = gameInfo.GameName;
                    gameLog.GamePrizeID = gamePrizeInfoModel.Id;
                    gameLog.PrizeName = gamePrizeInfoModel.PrizeName;
                    gameLog.MemID = memCard.Id; ;
                    gameLog.IsWinning = 0;
                    gameLog.GameLogState = 0;
                    gameLog.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
                    gameLog.CompID = _WorkContext.CompID;
                    _MarketingGameLogRepository.Create(gameLog);
                    result.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (result.status == 1)
                    {
                        var obj = new { Status = 0, PrizeName = gameLog.PrizeName };
                        return new ToResultJson(1, "000000", "抽奖成功", obj);
                    }
                    else
                    {
                        return new ToResultJson(0, "009902");
                    }
                }
                //check奖品配额，若已抽完，则返回谢谢参与

                bool flag = true;
                // flag starts true and turns false when any listed coupon is missing, deleted or
                // short of quota, or when any listed gift is not found among the eligible goods.
                // Even with flag false, the prize is still given if it also grants money or
                // points.
                if (gpmodel.IsGiveConpon == 1 && !string.IsNullOrWhiteSpace(gpmodel.GiveConpon))
                {
                    //检查优惠券配额
                    var giveConpon = JsonConvert.DeserializeObject<List<GameLuckDrawGiveDto>>(gpmodel.GiveConpon);
                    if (giveConpon != null && giveConpon.Any())
                    {
                        var GiveConponsIds = giveConpon.Select(p => p.Id).ToArray();
                        var conponInfoList = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && GiveConponsIds.Contains(p.Id));
                        var sendLogList = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID && GiveConponsIds.Contains(p.ConponID) && p.IsTransferred == 0);

                        foreach (var conpon in giveConpon)
                        {
                            var conponInfo = conponInfoList.FirstOrDefault(p => p.Id == conpon.Id);
                            if (conponInfo != null)
                            {
                                int sendCount = 0;
                                // Counts the sends of this coupon with IsTransferred 0; the quota
                                // left is Quota minus this count.
                                var conponSendLogs = _ConponSendLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.ConponID == conponInfo.Id && p.IsTransferred == 0);
                                if (conponSendLogs != null && conponSendLogs.Any())
                                {
                                    sendCount = conponSendLogs.Count();
                                }
                                // With Quota 100, 98 sends and a Qty of 3, only 2 remain and the
                                // prize fails the check. A Qty of 0 or less never fails it.
                                if (conponInfo.Quota - sendCount < conpon.Qty && conpon.Qty > 0)
                                {
                                    flag = false;
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                flag = false;
                                break;
                            }

                        }
                    }
                }
                // Each listed gift must be, in this company, a goods item with IsGift 1, IsShelf
                // 1, IsDelete 0 and SpecsType 0. The first gift not found sets flag false.
                if (gpmodel.IsGiveGift == 1 && !string.IsNullOrWhiteSpace(gpmodel.GiveGift))
                {
                    //检查兑换商品配额
                    var giveGift = JsonConvert.DeserializeObject<List<GameLuckDrawGiveDto>>(gpmodel.GiveGift);
                    if (giveGift != null && giveGift.Any())
                    {
                        string[] GiveGiftIDs = giveGift.Select(p => p.Id).ToArray();
                        var goodsInfoList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsGift == 1 && p.IsShelf == 1 && p.IsDelete == 0 && GiveGiftIDs.Contains(p.Id) && p.SpecsType == 0);

                        foreach (var gift in giveGift)
                        {
                            var info = goodsInfoList.FirstOrDefault(p => p.Id == gift.Id);
                            if (info == null || string.IsNullOrWhiteSpace(info.Id))
                            {
                                flag = false;
                                break;
                            }
                        }
                    }
                }
                // The prize goes on to be awarded only if all its goods are available or it also
                // gives money or points. Otherwise a thank-you log is written, as in the branches
                // above.
                if (flag == false && gpmodel.IsGiveMoney == 0 && gpmodel.IsGivePoint == 0)
                {
                    var gamePrizeInfo = prizeList.FirstOrDefault(p => p.PrizeType == (byte)PrizeType.谢谢参与);
                    if (gamePrizeInfo == null)
                    {
                        return new ToResultJson(0, "009905", "服务异常");
                    }
                    var gamePrizeInfoModel = prizeList.FirstOrDefault(p => p.Id == gamePrizeInfo.Id);
                    var gameLog = new MarketingGameLog();
                    gameLog.Id = IdWorker.Current.nextId();
                    gameLog.GameID = gameInfo.Id;
                    gameLog.GameType = gameInfo.GameType;
                    gameLog.GameName = gameInfo.GameName;
                    gameLog.GamePrizeID = gamePrizeInfoModel.Id;
                    gameLog.PrizeName = gamePrizeInfoModel.PrizeName;
                    gameLog.MemID = memCard.Id; ;
                    gameLog.IsWinning = 0;
                    gameLog.GameLogState = 0;
                    gameLog.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
                    gameLog.CompID = _WorkContext.CompID;
                    _MarketingGameLogRepository.Create(gameLog);
                    result.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (result.status == 1)
                    {
                        var obj = new { Status = 0, PrizeName = gameLog.PrizeName };
                        return new ToResultJson(1, "000000", "抽奖成功", obj);
                    }
                    else
                    {
                        return new ToResultJson(0, "009902");
                    }
                }

                // The winning log is built now but saved only after the details, and only if at
                // least one detail was produced. Its Id links every detail created below.
                MarketingGameLog model = new MarketingGameLog();
                model.Id = IdWorker.Current.nextId();
                model.GameID = gameInfo.Id;
                model.GameType = gameInfo.GameType;
                model.GameName = gameInfo.GameName;
                model.GamePrizeID = gpmodel.Id;
                model.PrizeName = gpmodel.PrizeName;
                model.MemID = memCard.Id; ;
                model.IsWinning = 1;
                model.GameLogState = 0;
                model.CreateTime = DateTimeExtension.ToLongValue(date);
                model.CompID = _WorkContext.CompID;

                // marketingGameDetailList decides the outcome further down and is also returned to
                // the caller. ruleThreDto records the new balances for the rule reminder.
                List<MarketingGameDetail> marketingGameDetailList = new List<MarketingGameDetail>();
                RuleRemindThresholdDto ruleThreDto = new RuleRemindThresholdDto();
                // Money is given only when IsGiveMoney is 1 and GiveMoney is positive. The log
                // records the balance before and after, so 20.00 plus a prize of 5.00 ends at
                // 25.00.
                if (gpmodel.IsGiveMoney == 1 && gpmodel.GiveMoney > 0)
                {
                    MoneyLog moneyLog = new MoneyLog();
                    moneyLog.Id = Core.IdWorker.Current.nextId();
                    moneyLog.BillCode = string.Empty;
                    moneyLog.MemID = memCard.Id; ;
                    moneyLog.ShopID = _WorkContext.ShopID;
                    moneyLog.CompID = _WorkContext.CompID;
                    moneyLog.CreateTime = model.CreateTime;


                    moneyLog.ChangeType = (byte)MoneyType.游戏抽奖赠送余额;
                    moneyLog.ChangeInfo = ("游戏抽奖赠送余额").T();
                    moneyLog.ChangeMoney = gpmodel.GiveMoney;
                    moneyLog.StartMoney = memAccount.Money;
                    moneyLog.EndMoney = memAccount.Money + gpmodel.GiveMoney;
                    moneyLog.Create(_WorkContext.User);

                    {
                        // The balance change is also reported through BusinessService when the
                        // company has a '商家结算' value service that applies. A service with
                        // IsPermanent 0 or 1 applies to every shop; one with 2 or 3 applies only
                        // to the matching ShopID.
                        List<WelrelixValueServiceLog> lstServiceLog = new CompService().GetCompValueServiceLogs(_WorkContext.CompID, _WorkContext.AgentTag); ;
                        if (lstServiceLog != null)
                        {
                            if (lstServiceLog.Any(p => p.ServiceName == "商家结算"))
                            {
                                var valueService = lstServiceLog.FirstOrDefault(p => p.ServiceName == "商家结算" && ((p.ShopID == _WorkContext.ShopID && (p.IsPermanent == 2 || p.IsPermanent == 3)) || (p.IsPermanent == 0 || p.IsPermanent == 1)));
                                if (valueService != null)
                                {
                                    // The service counts as active when IsPermanent is 1 or 2, or
                                    // when PassDate is set and falls on today or later. With
                                    // IsPermanent 0 or 3 and a zero or past PassDate, the report
                                    // is skipped.
                                    if (valueService.IsPermanent == 1
                                    || valueService.IsPermanent == 2
                                    || (valueService.PassDate > 0 && (DateTimeExtension.ToShortValue(StringExtension.ToDateTimeByLong(valueService.PassDate)) >= DateTimeExtension.ToShortValue(DateTime.Now))))
                                    {
                                        //添加余额流水
                                        new BusinessService(_WorkContext).AddMemberBalanceChangesrecord(moneyLog.ChangeMoney, moneyLog.MemID, moneyLog.ShopID, (byte)(MoneyType)moneyLog.ChangeType, (byte)(MoneyAccountType)moneyLog.AccountType, moneyLog.BillCode, moneyLog.CreateTime);
                                    }
                                }
                            }
                        }
                    }

                    _MoneyLogRepository.Create(moneyLog);
                    if (memAccount == null || string.IsNullOrWhiteSpace(memAccount.Id))
                    {
                        return new ToResultJson(0, "009905", "会员账户信息不存在");
                    }
                    // The account's Money is raised by the prize amount and saved through the unit
                    // of work; ruleThreDto then takes the new balance.
                    memAccount.Money = memAccount.Money + gpmodel.GiveMoney;

                    _MemberAccountRepository.Update(memAccount);


                    // Each reward type adds one detail row that points at the winning log. Money
                    // and point details start in state 待核销 and use the log time as their
                    // WriteOffTime.
                    var detailModel = new MarketingGameDetail();
                    detailModel.Id = IdWorker.Current.nextId();
                    detailModel.GameLogID = model.Id;
                    detailModel.GiveMoney = gpmodel.GiveMoney;
                    detailModel.GiveType = (byte)GiveType.余额赠送;
                    detailModel.WriteOffState = (byte)MarketingMemNumState.待核销;
                    detailModel.WriteOffTime = moneyLog.CreateTime;
                    detailModel.CompID = _WorkContext.CompID;
                    marketingGameDetailList.Add(detailModel);
                    _MarketingGameDetailRepository.Create(detailModel);
                    // GiveMoney is written with two decimals, so a prize of 5 becomes '5.00余额,'.
                    gameDetailName.AppendFormat(string.Format("{0}余额,", gpmodel.GiveMoney.ToString("f2")));
                    ruleThreDto.Money = memAccount.Money;
                }
                // Points follow the same pattern as money: a log with start and end values, an
                // account update and a detail row.
                if (gpmodel.IsGivePoint == 1 && gpmodel.GivePoint > 0)
                {
                    var pointModel = new PointLog();
                    pointModel.Id = IdWorker.Current.nextId();
                    pointModel.BillCode = string.Empty;
                    pointModel.MemID = memCard.Id;
                    pointModel.StartPoint = memAccount.Point;
                    pointModel.ChangePoint = gpmodel.GivePoint;
                    pointModel.EndPoint = memAccount.Point + gpmodel.GivePoint;
                    pointModel.PointType = (byte)PointType.游戏抽奖赠送积分;
                    pointModel.ChangeInfo = ("游戏抽奖赠送积分").T();
                    pointModel.CreateTime = model.CreateTime;
                    pointModel.CompID = _WorkContext.CompID;
                    pointModel.ShopID = _WorkContext.ShopID;
                    pointModel.CreateUid = _WorkContext.User.UID;
                    _PointLogRepository.Create(pointModel);

                    gameDetailName.AppendFormat(string.Format("{0}积分,", gpmodel.GivePoint.ToString("f2")));

                    if (memAccount == null || string.IsNullOrWhiteSpace(memAccount.Id))
                    {
                        return new ToResultJson(0, "009905", "会员账户信息不存在");
                    }
                    memAccount.Point = memAccount.Point + gpmodel.GivePoint;
                    // TotalPoint grows with Point here, while the type-2 deduction above lowers
                    // only Point.
                    memAccount.TotalPoint = memAccount.TotalPoint + gpmodel.GivePoint;

                    _MemberAccountRepository.Update(memAccount);

                    var detailModel = new MarketingGameDetail();
                    detailModel.Id = IdWorker.Current.nextId();
                    detailModel.GameLogID = model.Id;
                    detailModel.GivePoint = gpmodel.GivePoint;
                    detailModel.GiveType = (byte)GiveType.积分赠送;
                    detailModel.WriteOffState = (byte)MarketingMemNumState.待核销;
                    detailModel.WriteOffTime = pointModel.CreateTime;
                    detailModel.CompID = _WorkContext.CompID;
                    marketingGameDetailList.Add(detailModel);

                    _MarketingGameDetailRepository.Create(detailModel);


                    ruleThreDto.Point = memAccount.Point;
                    ruleThreDto.TotalPoint = memAccount.TotalPoint;
                }

                // These collections are filled by the coupon sends. lstConpon and sendMqList are
                // filled by reference inside CommonSendConpon. lstMqItem holds each coupon and
                // quantity sent here, and is read only by the cache adjustment after a failed
                // commit.
                Dictionary<string, string> lstConpon = new Dictionary<string, string>();
                List<object> sendMqList = new List<object>();
                // 用于插入核销记录
                List<object> lstMqItem = new List<object>();
                if (gpmodel.IsGiveConpon == 1 && !string.IsNullOrWhiteSpace(gpmodel.GiveConpon))
                {
                    var strConpon = gpmodel.GiveConpon;
                    if (!string.IsNullOrWhiteSpace(strConpon))
                    {
                        var strGiveConpon = JsonConvert.DeserializeObject<List<GameLuckDrawGiveDto>>(strConpon);
                        if (strGiveConpon != null && strGiveConpon.Any())
                        {
                            string[] GiveConponsIds = strGiveConpon.Select(p => p.Id).ToArray();
                            var conponInfoList = _ConponInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && GiveConponsIds.Contains(p.Id));
                            List<MemCard> lstMemCard = new List<MemCard>();
                            lstMemCard.Add(memCard);
                            foreach (var conpon in strGiveConpon)
                            {
                                var conponInfo = conponInfoList.FirstOrDefault(p => p.Id == conpon.Id);
                                if (conponInfo != null)
                                {
                                    string conCodesPwds = "";
                                    string conDistributionChanl = "";
                                    // Sends conpon.Qty of this coupon to the single member with
                                    // send type 游戏抽奖赠送优惠券; the ref arguments carry its outputs
                                    // back.
                                    new ConponSendLogService(_WorkContext).CommonSendConpon(conponInfo, conpon.Qty, lstMemCard, "", date, (int)ConponSendType.游戏抽奖赠送优惠券, ref conDistributionChanl, ref lstConpon, ref sendMqList, ref conCodesPwds);
                                    // Only when conCodesPwds comes back empty is the coupon
                                    // recorded as a detail and queued for the cache adjustment. A
                                    // coupon with a non-empty value adds no detail.
                                    if (string.IsNullOrWhiteSpace(conCodesPwds))
                                    {
                                        dynamic mem = new ExpandoObject();
                                        mem.ConponID = conponInfo.Id;
                                        mem.Qty = conpon.Qty.ToString();
                                        lstMqItem.Add(mem);

                                        MarketingGameDetail conponDetail = new MarketingGameDetail();
                                        conponDetail.Id = IdWorker.Current.nextId();
                                        conponDetail.GameLogID = model.Id;
                                        conponDetail.GiveConponID = conponInfo.Id;
                                        conponDetail.GiveConponName = conponInfo.Title;
                                        conponDetail.GiveConponQty = conpon.Qty;
                                        conponDetail.GiveType = (byte)GiveType.优惠券赠送;
                                        conponDetail.WriteOffState = (byte)MarketingMemNumState.待核销;
                                        conponDetail.WriteOffTime = DateTimeExtension.ToLongValue(date);
                                        conponDetail.CompID = _WorkContext.CompID;
                                        marketingGameDetailList.Add(conponDetail);

                                        string conponContent = string.Empty;
                                        // Finds the send message for this coupon by ConponId and
                                        // takes its Content as the prize text. With no match the
                                        // text is empty, which gives something like '×2,'.
                                        dynamic sendItem = sendMqList.Where(s => ((dynamic)s).ConponId == conpon.Id).FirstOrDefault();
                                        if (sendItem != null)
                                        {
                                            conponContent = sendItem.Content;
                                        }
                                        gameDetailName.AppendFormat(string.Format("{0}×{1},", conponContent, conpon.Qty));
                                        _MarketingGameDetailRepository.Create(conponDetail);
                                    }
                                }
                            }
                        }
                    }
                }
                // Gifts found among the eligible goods become details. Gift details are created
                // already 已核销, and any gift sets GameLogState to 1 on the winning log.
                if (gpmodel.IsGiveGift == 1 && !string.IsNullOrWhiteSpace(gpmodel.GiveGift))
                {
                    var tmp = gpmodel.GiveGift;
                    if (!string.IsNullOrWhiteSpace(tmp))
                    {
                        var gift = JsonConvert.DeserializeObject<List<GameLuckDrawGiveDto>>(tmp);
                        if (gift != null && gift.Any())
                        {
                            string[] GiveGiftIDs = gift.Select(p => p.Id).ToArray();
                            var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsGift == 1 && p.IsShelf == 1 && p.IsDelete == 0 && GiveGiftIDs.Contains(p.Id) && p.SpecsType == 0);
                            string[] GiveGiftStockIDs = goodsInfos.Where(p => p.GoodsType == 1).Select(p => p.Id).ToArray();
                            var goodsStockInfos = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && GiveGiftStockIDs.Contains(p.GoodsID));

                            foreach (var item in gift)
                            {
                                var gInfo = goodsInfos.FirstOrDefault(p => p.Id == item.Id);
                                if (gInfo == null)
                                {
                                    continue;
                                }
                                var detailModel = new MarketingGameDetail();
                                detailModel.Id = IdWorker.Current.nextId();
                                detailModel.GameLogID = model.Id;
                                // A gift that is missing is skipped. The availability check above
                                // returns thank-you if any gift is missing, unless the prize also
                                // gives money or points.
                                detailModel.GiveGiftID = gInfo.Id;
                                detailModel.GiveGiftName = gInfo.GoodsName;
                                detailModel.GiveGiftQty = item.Qty;
                                detailModel.GiveType = (byte)GiveType.礼品赠送;
                                detailModel.WriteOffState = (byte)MarketingMemNumState.已核销;
                                detailModel.CompID = _WorkContext.CompID;
                                marketingGameDetailList.Add(detailModel);
                                _MarketingGameDetailRepository.Create(detailModel);
                                gameDetailName.AppendFormat(string.Format("{0}×{1}", gInfo.GoodsName, item.Qty));
                                model.GameLogState = (byte)1;
                            }
                        }
                    }
                }
                // The reminder runs only when money or points were given, and its failure is
                // logged without stopping the draw.
                if (ruleThreDto.Money > 0 || ruleThreDto.Point > 0 || ruleThreDto.TotalPoint > 0)
                {
                    try
                    {
                        new MarketingRemindService(_WorkContext).HandleRuleRemindRewardLog(memCard, ruleThreDto);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error($"营销游戏抽奖智能规则提醒记录添加失败：{ex.Message}", ex);
                    }
                }

                // A winning pick that produced no detail is logged as a thank-you instead, because
                // the winning log is never saved. An example is a prize whose every coupon came
                // back with a non-empty conCodesPwds.
                if (marketingGameDetailList == null || !marketingGameDetailList.Any())
                {
                    var gamePrizeInfo = prizeList.FirstOrDefault(p => p.PrizeType == (byte)PrizeType.谢谢参与);
                    if (gamePrizeInfo == null)
                    {
                        return new ToResultJson(0, "009905", "服务异常");
                    }
                    var gamePrizeInfoModel = prizeList.FirstOrDefault(p => p.Id == gamePrizeInfo.Id);
                    var gameLog = new MarketingGameLog();
                    gameLog.Id = IdWorker.Current.nextId();
                    gameLog.GameID = gameInfo.Id;
                    gameLog.GameType = gameInfo.GameType;
                    gameLog.GameName = gameInfo.GameName;
                    gameLog.GamePrizeID = gamePrizeInfoModel.Id;
                    gameLog.PrizeName = gamePrizeInfoModel.PrizeName;
                    gameLog.MemID = memCard.Id; ;
                    gameLog.IsWinning = 0;
                    gameLog.GameLogState = 0;
                    gameLog.CreateTime = DateTimeExtension.ToLongValue(DateTime.Now);
                    gameLog.CompID = _WorkContext.CompID;
                    _MarketingGameLogRepository.Create(gameLog);
                    result.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (result.status == 1)
                    {
                        var obj = new { Status = 0, PrizeName = gameLog.PrizeName };
                        return new ToResultJson(1, "000000", "抽奖成功", obj);
                    }
                    else
                    {
                        return new ToResultJson(0, "009902");
                    }
                }

                // The winning log is staged last. One Commit writes it together with the
                // deduction, the counter change, the money and point logs, the account updates and
                // the details staged before.
                _MarketingGameLogRepository.Create(model);
                result.status = _UnitOfWork.Commit() ? 1 : 0;

                if (result.status == 1)
                {
                    // Success returns Status 1, the prize name and the detail entities just saved.
                    var obj = new
                    {
                        Status = 1,
                        PrizeName = gpmodel.PrizeName,
                        GameDetailList = marketingGameDetailList
                    };
                    #region 微信模板消息（新）
                    // Notifications are sent only after a successful commit. A failure in them is
                    // logged and does not change the result, since the draw is already saved.
                    try
                    {
                        // Notifications are attempted only when both app IDs are set in the
                        // context; any exception inside is logged and the success result still
                        // returns.
                        if (!string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID) && !string.IsNullOrWhiteSpace(_WorkContext.OriginalAppID))
                        {
                            WxPushMsgTemplateService wxPushMsg = new WxPushMsgTemplateService(_WorkContext);
                            var openId = new WxMemberService(_WorkContext).GetOpenID(memCard.Id, _WorkContext.AuthorizerAppID, 0);
                            // Loads the company's 'CJJGTZ' template, which must have an Id and
                            // state 正常. With AuthType 1 the template is looked up again through
                            // GALVATROWxPushMsgTemplateService, and only that second lookup
                            // decides.
                            var templateMsgEnity = wxPushMsg.GetTemplateMsg(_WorkContext.CompID, "CJJGTZ");
                            bool isAuthSuccess = false;
                            if (!string.IsNullOrWhiteSpace(templateMsgEnity.Id) && templateMsgEnity.State == (byte)WxTemplateMsgState.正常)
                            {
                                isAuthSuccess = true;

                                if (_WorkContext.AuthType == 1)
                                {
                                    //如果菲会员的通知了授权公众号  则优先改
                                    templateMsgEnity = new GALVATROWxPushMsgTemplateService(_WorkContext.CompID)
                                        .FindWxPushMsgTemplateInfo("CJJGTZ", _WorkContext.CompID);

                                    if (!string.IsNullOrWhiteSpace(templateMsgEnity.Id) && templateMsgEnity.State == (byte)WxTemplateMsgState.正常)
                                    {
                                        //实时查询全会会员模板消息
                                        isAuthSuccess = true;
                                    }
                                    else
                                    {
                                        isAuthSuccess = false;//重置为false
                                    }
                                }
                            }
                            // The message carries the prize name and the draw time formatted as
                            // yyyy-MM-dd HH:mm:ss.
                            if (isAuthSuccess)
                            {
                                dynamic mem = new ExpandoObject();
                                mem.PrizeName = gpmodel.PrizeName;
                                mem.CreateTime = date.ToString("yyyy-MM-dd HH:mm:ss");

                                Luck.Weixin.DTO.ErrorMessage errerMsg = wxPushMsg.GetWaChartNew(mem, "CJJGTZ", memCard, openId, templateMsgEnity.Token, templateMsgEnity.TempCode, null);
                            }

                            #region 类目模板消息【抽奖通知-会员】
                            try
                            {
                                // The category template 'HYCJJGTZ' is sent only to a member with
                                // an OpenID. Its failures are logged in their own catch blocks, so
                                // the coupon notification below still runs.
                                if (!string.IsNullOrWhiteSpace(openId))
                                {
                                    try
                                    {
                                        // A company template in state 正常 is used, but with
                                        // AuthType 1 a second lookup by company must also be 正常.
                                        // With no company template, AuthType 1 relies on that
                                        // second lookup alone and other types send nothing.
                                        var wxPushMsgCategoryTemplateEntityModel = new WxPushMsgCategoryTemplateService(_WorkContext).GetTemplateByTempKey("HYCJJGTZ");
                                        bool isAuthClass = false;
                                        if (wxPushMsgCategoryTemplateEntityModel != null)
                                        {
                                            if (!string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplateEntityModel.id) && wxPushMsgCategoryTemplateEntityModel.state == (byte)WxTemplateMsgState.正常)
                                            {
                                                isAuthClass = true;
                                                if (_WorkContext.AuthType == 1)
                                                {
                                                    //如果菲会员的通知了授权公众号  则优先改
                                                    var authCategoryTemplate = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYCJJGTZ", _WorkContext.CompID);

                                                    if (authCategoryTemplate != null && !string.IsNullOrWhiteSpace(authCategoryTemplate.id) && authCategoryTemplate.state == (byte)WxTemplateMsgState.正常)
                                                    {
                                                        //实时查询全会会员模板消息
                                                        isAuthClass = true;
                                                    }
                                                    else
                                                    {
                                                        isAuthClass = false;//重置为false
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (_WorkContext.AuthType == 1)
                                            {
                                                //如果菲会员的通知了授权公众号  则优先改
                                                wxPushMsgCategoryTemplateEntityModel = new WxPushMsgCategoryTemplateService(_WorkContext).FindWxPushMsgCategoryTemplateInfo("HYCJJGTZ", _WorkContext.CompID);

                                                if (wxPushMsgCategoryTemplateEntityModel != null && !string.IsNullOrWhiteSpace(wxPushMsgCategoryTemplateEntityModel.id) && wxPushMsgCategoryTemplateEntityModel.state == (byte)WxTemplateMsgState.正常)
                                                {
                                                    //实时查询全会会员模板消息
                                                    isAuthClass = true;
                                                }
                                                else
                                                {
                                                    isAuthClass = false;//重置为false
                                                }
                                            }
                                        }

                                        if (isAuthClass == true)
                                        {
                                            // Only the level name is needed. LevelID is escaped,
                                            // and a missing level leaves LevelName empty.
                                            var memLeveEntityModel = _GarvetraDapperHelper.Instance.Single<MemberLevel>(string.Format("SELECT * FROM tbl_member_level where Id = '{0}'", global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(memCard.LevelID ?? string.Empty)));
                                            SendCategoryTemplateDto sendCategoryTemplateDto = new SendCategoryTemplateDto();
                                            sendCategoryTemplateDto.CardName = memCard.CardName;
                                            // Sex 0 maps to 女, 1 to 男, and any other value to 保密.
                                            sendCategoryTemplateDto.Sex = memCard.Sex == 0 ? "女" : memCard.Sex == 1 ? "男" : "保密";
                                            sendCategoryTemplateDto.CardID = memCard.CardID;
                                            // Keeps the last three characters, so card '880123'
                                            // gives '123'. A card of three or fewer characters is
                                            // used whole.
                                            sendCategoryTemplateDto.EndCardID = memCard.CardID.Length > 3 ? memCard.CardID.Substring(memCard.CardID.Length - 3) : memCard.CardID;
                                            sendCategoryTemplateDto.PlateNumber = memCard.PlateNumber;
                                            sendCategoryTemplateDto.LevelName = memLeveEntityModel == null ? "" : memLeveEntityModel.LevelName;
                                            sendCategoryTemplateDto.Money = memAccount.Money;
                                            sendCategoryTemplateDto.Point = memAccount.Point;
                                            sendCategoryTemplateDto.CreateTime = model.CreateTime;
                                            sendCategoryTemplateDto.ShopName = _WorkContext.ShopName;
                                            // PrizeName here is the collected reward text rather
                                            // than the prize's name, for example
                                            // '5.00余额,10.00积分,'.
                                            sendCategoryTemplateDto.PrizeName = gameDetailName.ToString();

                                            var sendErrorMessage = new WxPushMsgCategoryTemplateService(_WorkContext).SendCategoryTemplate(sendCategoryTemplateDto, openId, _WorkContext.OriginalAppID, "HYCJJGTZ", wxPushMsgCategoryTemplateEntityModel.temp_code, "");
                                            // A failed send is written to the Redis log with its
                                            // error code, message, draw log Id and company.
                                            if (!sendErrorMessage.IsSuccess)
                                            {
                                                LoggerHelper.Redis("模板消息HYCJJGTZ发送失败token:" + _WorkContext.OriginalAppID + ",code:" + sendErrorMessage.errcode + ",msg:" + sendErrorMessage.ChineseMessage + ",抽奖记录ID：" + model.Id + "企业ID：" + _WorkContext.CompID);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LoggerHelper.Error($"类目消息模板HYCJJGTZ发送失败：{ex.Message}", ex);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerHelper.Error($"类目消息模板HYCJJGTZ发送失败：{ex.Message}", ex);
                            }
                            #endregion

                            // Coupon notifications use the sendMqList filled by CommonSendConpon,
                            // and they run even when no template was usable.
                            new BusinessService(_WorkContext).SendWxCategoryTemplateForConpon(sendMqList, memCard);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error($"营销游戏抽奖消息发送失败：{ex.Message}", ex);
                    }
                    #endregion

                    return new ToResultJson(1, "000000", "抽奖成功", obj);
                }

                try
                {
                    // Runs only when the final commit fails. For each coupon sent, the cached
                    // remaining count is popped from the list
                    // 'SendConponMQ:{CompCode}:{ConponID}', the sent quantity is added back, and
                    // the sum is pushed on the right.
                    if (lstMqItem != null && lstMqItem.Any())
                    {
                        foreach (dynamic item in lstMqItem)
                        {
                            // 取出优惠券组剩余数量，加回本次数量后重新放回
                            dynamic itemjsonValue = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                            // This waits one second and tries once more. A list still empty is
                            // left empty, so the next send rebuilds the count from the database.
                            if (string.IsNullOrWhiteSpace(itemjsonValue))
                            {
                                System.Threading.Thread.Sleep(1000);
                                itemjsonValue = LuckCache.CacheInstance.ListLeftPop(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID));
                            }
                            if (string.IsNullOrWhiteSpace(itemjsonValue))
                            {
                                continue;
                            }

                            // Values that do not parse count as 0, so a cached '40' with a Qty of
                            // '2' pushes 42.
                            int leftQty = 0;
                            int.TryParse(itemjsonValue, out leftQty);
                            int giveQty = 0;
                            int.TryParse(item.Qty.ToString(), out giveQty);

                            LuckCache.CacheInstance.ListRightPush(string.Format("SendConponMQ:{0}:{1}", _WorkContext.CompCode, item.ConponID), leftQty + giveQty);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("抽奖--提交失败 加回优惠券组:" + ex.Message, ex);
                }

                // A failed final commit returns 009902 after the coupon counts above have been
                // adjusted.
                return new ToResultJson(0, "009902");
            }
            catch (Exception)
            {
                // Any exception not caught inside, such as one from a lookup, returns status 0
                // with '抽奖失败'. Exceptions raised while reminding or notifying are caught earlier
                // and do not reach here.
                return new ToResultJson(0, "009902", "抽奖失败");
            }
        }



        /// <summary>
        /// Builds each repository on the same pair of unit-of-work contexts, so one
        /// _UnitOfWork.Commit persists everything staged through them.
        /// </summary>
        public MarketingGameService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Only the raw member-level query in SaveGameLuckDraw uses this helper.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _MarketingGameLogRepository = new MarketingGameLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameDetailRepository = new MarketingGameDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameRepository = new MarketingGameRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGameMemNumRepository = new MarketingGameMemNumRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGamePrizeRepository = new MarketingGamePrizeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }


        #region 相关数据
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(MarketingGameInputDto inputDto)
        {
            // Create rejects a total cap of 0 when the cap is on. It then stages the game with a
            // fresh Id, stages each prize, and commits only if the probabilities sum to exactly
            // 100.
            ToResultJson ret = new ToResultJson();
            //检查次数不为空
            if (inputDto.IsLuckyDrawNum == 1 && inputDto.LuckyDrawNum == 0)
            {
                return new ToResultJson(0, "009902", "限制总次数时不可设置为0次");
            }

            MarketingGame model = new MarketingGame();
            // InjectFrom copies matching properties from the input. The Id is then replaced with a
            // fresh one, so any Id in the input is not kept.
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            model.Create(_WorkContext.User);
            _MarketingGameRepository.Create(model);
            if (inputDto.PrizeList != null && inputDto.PrizeList.Count > 0)
            {
                decimal Probabilityzong = 0.00M;
                foreach (var item in inputDto.PrizeList)
                {
                    bool isNew = false;
                    // The lookup uses the input prize Id under the game's new Id. Every prize gets
                    // a fresh Id below, whichever branch runs.
                    var prizeId = _MarketingGamePrizeRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == item.Id && m.GameID == model.Id, true);
                    if (prizeId == null)
                    {
                        prizeId = new MarketingGamePrize();
                        isNew = true;
                    }
                    prizeId.InjectFrom(item);
                    prizeId.GameID = model.Id;
                    prizeId.CompID = _WorkContext.CompID;
                    // A prize named exactly '谢谢参与' becomes the thank-you type and loses its
                    // coupons and gifts. Any other name becomes type 其他, with blank coupon or gift
                    // lists stored as empty strings.
                    if (prizeId.PrizeName.Equals("谢谢参与"))
                    {
                        prizeId.Id = IdWorker.Current.nextId();
                        prizeId.PrizeType = (byte)PrizeType.谢谢参与;
                        prizeId.GiveConpon = "";
                        prizeId.GiveGift = "";
                    }
                    else
                    {
                        prizeId.Id = IdWorker.Current.nextId();
                        prizeId.PrizeType = (byte)PrizeType.其他;
                        if (string.IsNullOrWhiteSpace(prizeId.GiveConpon))
                        {
                            prizeId.GiveConpon = "";
                        }
                        if (string.IsNullOrWhiteSpace(prizeId.GiveGift))
                        {
                            prizeId.GiveGift = "";
                        }
                    }

                    // Probabilities are summed as decimals. Sums such as 60 + 30 = 90 or 60 + 50 =
                    // 110 both fail the check below, since only an exact 100 passes.
                    Probabilityzong += prizeId.Probability;
                    if (isNew)
                    {
                        _MarketingGamePrizeRepository.Create(prizeId);
                    }
                    else
                    {
                        _MarketingGamePrizeRepository.Update(prizeId);
                    }
                }

                // Returning here skips Commit, so this call does not write the game and prizes
                // staged above.
                if (Probabilityzong != 100)
                {
                    return new ToResultJson(0, "009902", "最大概率不能大于100%");
                }
            }
            // Commit's result is also passed to the audit log, which is written whether the commit
            // succeeded or not.
            ret.status = _UnitOfWork.Commit() ? 1 : 0;

            CreateLog(null, model, ActionsType.新增, "游戏营销".T(), "新增游戏营销", (byte)ret.status);

            if (ret.status == 1)
            {
                // On success both the game cache and the prize service's cache are cleared, so the
                // next read reloads them.
                RemoveCacheList();
                new MarketingGamePrizeService(_WorkContext).RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(MarketingGameInputDto inputDto)
        {

            ToResultJson ret = new ToResultJson();

            //检查次数不为空
            if (inputDto.IsLuckyDrawNum == 1 && inputDto.LuckyDrawNum == 0)
            {
                return new ToResultJson(0, "009902", "限制总次数时不可设置为0次");
            }

            // Update reads the game through the cached list, keeps a deep copy for the audit log,
            // and copies the input over the game.
            MarketingGame model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");
            }
            MarketingGame oldModel = model.DeepCopyByReflect<MarketingGame>();

            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            _MarketingGameRepository.Update(model);

            //未开始的活动才可编辑
            if (model.GameState < 1 && inputDto.PrizeList != null && inputDto.PrizeList.Count > 0)
            {

                // Prizes are replaced only while GameState is below 1; after that only the game's
                // own fields change. This game's prizes whose Ids are missing from the input are
                // deleted first.
                var ids = inputDto.PrizeList.Select(m => m.Id);
                _MarketingGamePrizeRepository.Delete(m => m.CompID == _WorkContext.CompID && m.GameID == model.Id && !ids.Contains(m.Id));
                decimal Probabilityzong = 0.00M;
                foreach (var item in inputDto.PrizeList)
                {
                    bool isNew = false;
                    // Existing prizes keep their Id and take the input values. Unknown Ids become
                    // new prizes with fresh Ids.
                    var prizeId = _MarketingGamePrizeRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == item.Id && m.GameID == model.Id, true);
                    if (prizeId == null)
                    {
                        prizeId = new MarketingGamePrize();
                        isNew = true;
                        prizeId.InjectFrom(item);
                        prizeId.Id = IdWorker.Current.nextId();
                    }
                    else
                    {
                        prizeId.InjectFrom(item);
                    }

                    prizeId.GameID = model.Id;
                    prizeId.CompID = _WorkContext.CompID;
                    if (prizeId.PrizeName.Equals("谢谢参与"))
                    {
                        prizeId.PrizeType = (byte)PrizeType.谢谢参与;
                        prizeId.GiveConpon = "";
                        prizeId.GiveGift = "";
                    }
                    else
                    {
                        prizeId.PrizeType = (byte)PrizeType.其他;
                        if (string.IsNullOrWhiteSpace(prizeId.GiveConpon))
                        {
                            prizeId.GiveConpon = "";
                        }
                        if (string.IsNullOrWhiteSpace(prizeId.GiveGift))
                        {
                            prizeId.GiveGift = "";
                        }
                    }

                    Probabilityzong += prizeId.Probability;
                    if (isNew)
                    {
                        _MarketingGamePrizeRepository.Create(prizeId);
                    }
                    else
                    {
                        _MarketingGamePrizeRepository.Update(prizeId);
                    }
                }

                // As in Create, the total must be exactly 100. Returning here skips Commit, so the
                // deletion and prize changes are not written.
                if (Probabilityzong != 100)
                {
                    return new ToResultJson(0, "009902", "最大概率不能大于100%");
                }
            }

            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, model, ActionsType.修改, "游戏营销".T(), "修改游戏营销", (byte)ret.status);
            if (ret.status == 1)
            {
                RemoveCacheList();
                new MarketingGamePrizeService(_WorkContext).RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateState(MarketingGameStateDto inputDto)
        {

            // Copies the state DTO's matching fields onto the cached game, stages the update and
            // commits. Only the game cache is cleared, since no prizes change.
            ToResultJson ret = new ToResultJson();

            MarketingGame model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");
            }
            MarketingGame oldModel = model.DeepCopyByReflect<MarketingGame>();

            model.InjectFrom(inputDto);
            model.Modify(_WorkContext.User);
            _MarketingGameRepository.Update(model);
            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(oldModel, model, ActionsType.修改, "游戏营销".T(), "", (byte)ret.status);
            if (ret.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 修改营销游戏二维码
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public ToResultJson UpdateGameQRCode(string Id, string url)
        {
            // Sets only GameQRCode to the given url and commits; no audit log is written for this
            // change.
            ToResultJson ret = new ToResultJson();

            MarketingGame model = GetByID(Id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");
            }
            model.GameQRCode = url;

            _MarketingGameRepository.Update(model);
            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            if (ret.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson ret = new ToResultJson();
            MarketingGame model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "140001");
            }
            // The row is not deleted: Remove is applied to the model, and the model is saved with
            // Update.
            model.Remove(_WorkContext.User);
            _MarketingGameRepository.Update(model);
            ret.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.删除, "礼品卡管理".T(), "", (byte)ret.status);
            if (ret.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// Pages in memory over the cached, non-deleted games of one type, newest first; page 2
        /// with 10 rows skips 10. total counts all matching games before paging.
        /// </summary>
        public List<MarketingGameOutputDto> GetByPaged(int page, int rows, byte type, out int total)
        {
            var model = GetAll().AsEnumerable().Where(p => p.GameType == type).OrderByDescending(m => m.CreateTime);
            total = model.Count();
            var list = model.Skip((page - 1) * rows).Take(rows).ToList().Select(m => new MarketingGameOutputDto
            {
                Id = m.Id,
                GameName = m.GameName,
                StartTime = m.StartTime,
                EndTime = m.EndTime,
                IsLuckyDrawNum = m.IsLuckyDrawNum,
                LuckyDrawNum = m.LuckyDrawNum,
                GameState = (int)m.GameState,
                CreateTime = m.CreateTime
            }).ToList();
            return list;
        }

        /// <summary>
        /// 按ID取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MarketingGame GetByID(string id)
        {
            // Served from the cached list, so it finds only non-deleted games of the current
            // company and returns null when none match.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        public List<MarketingGame> GetAllByType(byte type)
        {
            return GetAll().Where(m => m.GameType == type).ToList();
        }

        /// <summary>
        /// The cached list holds every game of the company, deleted ones included. By default,
        /// games whose IsDelete is not 未删除 are filtered out.
        /// </summary>
        public List<MarketingGame> GetAll(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return GetCacheList();
            }
            else
            {
                return GetCacheList().Where(p => p.IsDelete == (byte)IsDeleteType.未删除).ToList();
            }
        }

        public void RemoveCacheList()
        {
            // The key is the lower-cased company code plus ':MarketingGame:All', the same key
            // GetCacheList reads. Each successful game write above calls this method.
            LuckCache.CacheInstance.Remove(string.Format("{0}:MarketingGame:All", _WorkContext.CompCode.ToLower()));
        }

        private List<MarketingGame> GetCacheList()
        {
            // GetList is passed to the cache call as the way to build the list for this key.
            return LuckCache.CacheInstance.Get<List<MarketingGame>>(string.Format("{0}:MarketingGame:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }
        private List<MarketingGame> GetList()
        {
            // Loads all games of the company, deleted ones included; the null and false arguments
            // are passed to the repository's Get as they stand.
            return _MarketingGameRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }

}
