/*
 * Handles members' mall favourites for the current company: pages a member's favourites joined
 * with goods data, adds a favourite unless it already exists, removes favourites by Ids or by
 * member and goods, and exposes a per-company cached list. Paging reads through a direct MySQL
 * connection with Dapper and raw SQL, while the other writes go through the repository and are
 * persisted by _UnitOfWork.Commit(). Every query here filters on the work context's CompID.
 * Results come back as ToResultJson with status 1 or 0, and failed commits carry code 009902.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using System.Linq.Expressions;
using System.Data;
using Dapper;
using System.Linq;
using Luck.Garvetra.Domain.Entities;
using Omu.ValueInjecter;
using Luck.Common.Core;
using Luck.Common.Extensions;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微商城收藏管理
    /// </summary>
    public class WxMallCollectionService : ServiceBase
    {
        private readonly IWxMallCollectionRepository _wx_mall_collectionRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public WxMallCollectionService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _wx_mall_collectionRepository = new WxMallCollectionRepository<GarvetraDbContext>(this._UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The helper is built for MySQL on the read connection string.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, this._WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 获取微商城收藏分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="filterDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxMallCollectionDto> GetWxMallCollectionPage(int page, int rows, WxMallCollectionFilterDto filterDto, out int total)
        {
            StringBuilder strSql = new StringBuilder();
            // The LEFT JOIN keeps a favourite even when its goods row is missing; GoodsName,
            // Price, Specials and Images are then null.
            strSql.Append(" select m.Id,m.MemID,m.GoodsID,m.CompID,g.GoodsName,g.Price,g.Specials,g.Images FROM wx_mall_collection m LEFT JOIN tbl_goods g ON g.Id=m.GoodsID ");
            strSql.Append(" where m.MemID=@MemID and m.CompID=@CompID ");

            List<WxMallCollectionDto> query;
            using (var conn = new MySqlConnection(this._WorkContext.ReadConnectString))
            {
                // MemID comes from the filter and CompID from the work context, both passed as
                // Dapper parameters. Every matching row is loaded before paging.
                query = conn.Query<WxMallCollectionDto>(strSql.ToString(), new { MemID = filterDto.MemID, CompID = _WorkContext.CompID }).ToList();
            }
            // Total counts all of the member's favourites. Paging then happens in memory, and with
            // no ORDER BY the rows stay in whatever order the database returns.
            total = query.Count();
            // With page 2 and rows 5, items 6 to 10 of the loaded list are returned.
            return query.Skip((page - 1) * rows).Take(rows).Select(p => new WxMallCollectionDto()
            {
                Id = p.Id,
                MemID = p.MemID,
                GoodsID = p.GoodsID,
                CompID = p.CompID,
                GoodsName = p.GoodsName,
                Price = p.Price,
                Specials = p.Specials,
                Images = p.Images
            }).ToList();
        }


        /// <summary>
        /// 保存微商城收藏
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveWxMallCollectionInfo(WxMallCollectionInputDto inputDto)
        {
            var toResultJson = new ToResultJson();
            if (IsCollection(inputDto))
            {
                // An existing favourite returns status 1 with code 151401 and nothing is created,
                // so a member has no duplicate row for the same goods.
                return new ToResultJson(1, "151401");
            }
            var entity = new WxMallCollection();
            entity.InjectFrom(inputDto);
            // The generated Id and the context CompID replace whatever InjectFrom copied from the
            // DTO.
            entity.Id = IdWorker.Current.nextId();
            entity.CompID = _WorkContext.CompID;
            _wx_mall_collectionRepository.Create(entity);
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResultJson.status != 1)
            {
                toResultJson.code = "009902";
                toResultJson.msg = "添加失败！";
            }
            else
            {
                toResultJson.msg = "添加成功！";
            }
            // The log records the input DTO as the new value and the commit status as its result.
            CreateLog(null, inputDto, ActionsType.ADD, I18n.T("添加收藏"), "", (byte)toResultJson.status);
            return toResultJson;
        }

        /// <summary>
        /// 是否收藏
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public bool IsCollection(WxMallCollectionInputDto inputDto)
        {
            var entity = _wx_mall_collectionRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == inputDto.MemID && p.GoodsID == inputDto.GoodsID);
            // A found row with a blank Id counts as not collected.
            if (entity == null || string.IsNullOrWhiteSpace(entity.Id))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <param name="delDto"></param>
        /// <returns></returns>
        public ToResultJson DelWxMallCollectionInfo(WxMallCollectionDelDto delDto)
        {
            var toResultJson = new ToResultJson();
            // Removes every favourite whose Id is in delDto.Ids and that belongs to the current
            // company, in one predicate delete.
            _wx_mall_collectionRepository.Delete(p => p.CompID == _WorkContext.CompID && delDto.Ids.Contains(p.Id));
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResultJson.status != 1)
            {
                toResultJson.code = "009902";
                toResultJson.msg = "取消收藏失败";
            }
            else
            {
                toResultJson.msg = "取消收藏成功";
            }
            return toResultJson;
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <param name="MemID"></param>
        /// <param name="GoodsID"></param>
        /// <returns></returns>
        public ToResultJson DelWxMallCollectionInfo(string MemID, string GoodsID)
        {
            var toResultJson = new ToResultJson();
            // The member and goods pair finds the single favourite that SaveWxMallCollectionInfo
            // allows per member and goods.
            var entity = _wx_mall_collectionRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == MemID && p.GoodsID == GoodsID);
            
            _wx_mall_collectionRepository.Delete(entity);
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResultJson.status != 1)
            {
                toResultJson.code = "009902";
                toResultJson.msg = "取消收藏失败";
            }
            else
            {
                toResultJson.msg = "取消收藏成功";
            }
            return toResultJson;
        }

        /// <summary>
        /// 获取微商城收藏
        /// </summary>
        /// <returns></returns>
        public List<WxMallCollection> GetCacheList()
        {
            // The cached list holds all favourites of the company, not one member's; a CompCode of
            // "ABC" gives "abc:WxMallCollection:All".
            var cacheKey = string.Format("{0}:WxMallCollection:All", _WorkContext.CompCode.ToLower());
            return LuckCache.CacheInstance.Get(cacheKey, () => GetList());
        }

        public void RemoveCacheList()
        {
            var cacheKey = string.Format("{0}:WxMallCollection:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(cacheKey);
        }

        private List<WxMallCollection> GetList()
        {
            return _wx_mall_collectionRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
    }
}
