/*
 * Provides the prize list of a marketing game. One path counts how many logs reference each prize;
 * the other uses a per-company cached list of all prizes. When a game has no prizes, both list
 * methods return a single default prize with Id "1", Sort 1, PrizeType 1 and Probability 100.
 * Callers therefore always get at least one entry. RemoveCacheList drops the cache entry that
 * GetCacheList fills from GetList.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Common.Extensions;
using Omu.ValueInjecter;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public class MarketingGamePrizeService : ServiceBase
    {
        private readonly IMarketingGamePrizeRepository _MarketingGamePrizeRepository;

        public MarketingGamePrizeService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MarketingGamePrizeRepository = new MarketingGamePrizeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 查询营销游戏奖品
        /// </summary>
        /// <param name="GameID"></param>
        /// <returns></returns>
        public List<MarketingGamePrizeDetailDto> GetMarketingGamePrizeList(string GameID)
        {
            List<MarketingGamePrizeDetailDto> datasource = new List<MarketingGamePrizeDetailDto>();

            // The correlated subquery counts log rows per prize for this company and game as
            // GiveNumber, and IFNULL turns a prize with no logs into 0. GameID is escaped before
            // being embedded.
            var sql1 = string.Format(@"select gp.*,IFNULL((select COUNT(1) from tbl_marketing_game_log where CompID={0} and GameID='{1}' and GamePrizeID=gp.ID  GROUP BY GamePrizeID),0) GiveNumber from tbl_marketing_gameprize gp where CompID={0} and GameID='{1}'", _WorkContext.CompID, GameID == null ? null : MySqlHelper.EscapeString(GameID));

            datasource = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<MarketingGamePrizeDetailDto>(sql1);

            // No rows for the game yields the default prize with GiveNumber 0.
            if (datasource == null || !datasource.Any())
            {
                MarketingGamePrizeDetailDto dtonew = new MarketingGamePrizeDetailDto();
                dtonew.Id = "1";
                dtonew.Sort = 1;
                dtonew.PrizeType = 1;
                dtonew.PrizeName = "谢谢参与";
                dtonew.PrizeNum = 0;
                dtonew.Probability = 100;
                dtonew.GiveConpon = "";
                dtonew.GiveGift = "";
                dtonew.GiveNumber = 0;
                datasource.Add(dtonew);
                return datasource;
            }
            else
            {
                // Real prizes are returned ordered by Sort ascending.
                return datasource.OrderBy(m => m.Sort).ToList();
            }
        }

        /// <summary>
        /// 根据游戏ID奖品ID获取奖品信息
        /// </summary>
        /// <param name="GameId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public MarketingGamePrize GetByGameID(string GameId, string id)
        {
            // This goes through GetAll, so for a game with no prizes, id "1" returns the default
            // prize.
            return this.GetAll(GameId).FirstOrDefault(p => p.Id == id);
        }
        public MarketingGamePrize GetByID(string id)
        {
            // This searches the cached list of every game's prizes and does not add the default,
            // so an unknown id returns null.
            return GetCacheList().FirstOrDefault(p => p.Id == id);
        }
        public List<MarketingGamePrize> GetAll(string GameID)
        {
            // Filters the company-wide cached list in memory by GameID.
            var listSource = GetCacheList().Where(m => m.GameID == GameID).ToList();
            if (listSource == null || listSource.Count == 0)
            {
                var prize = new MarketingGamePrize();
                prize.Id = "1";
                prize.Sort = 1;
                prize.PrizeType = 1;
                prize.PrizeName = "谢谢参与";
                prize.PrizeNum = 0;
                prize.Probability = 100;
                prize.GiveConpon = "";
                prize.GiveGift = "";
                listSource.Add(prize);
            }
            return listSource.OrderBy(m => m.Sort).ToList();
        }
        #region 缓存
        /// <summary>
        /// Builds the same key as GetCacheList, so it removes exactly the list that method reads.
        /// The key is the lowercased CompCode plus :MarketingGamePrize:All.
        /// </summary>
        public void RemoveCacheList()
        {
            string key = string.Format("{0}:MarketingGamePrize:{1}", _WorkContext.CompCode.ToLower(), "All");
            LuckCache.CacheInstance.Remove(key);
        }
        private List<MarketingGamePrize> GetCacheList()
        {
            string key = string.Format("{0}:MarketingGamePrize:{1}", _WorkContext.CompCode.ToLower(), "All");
            // The lambda passed to the cache supplies the list from GetList, which holds every
            // prize of the company across all games.
            return LuckCache.CacheInstance.Get(key, () =>
            {
                return GetList();
            });
        }
        private List<MarketingGamePrize> GetList()
        {
            return _MarketingGamePrizeRepository.Get(p => p.CompID == _WorkContext.CompID);
        }

        #endregion
    }
}
