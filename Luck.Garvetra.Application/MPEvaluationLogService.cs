/*
 * Manages customer evaluation records for the current company. The list query joins each record to
 * its WeChat member, member card and goods, pages the result in MySQL and reads the total from the
 * same round trip. Hide, delete, create and update each load or build one entity through the
 * evaluation repository and commit through the shared unit of work. Each then writes an operation
 * log carrying the commit outcome and returns a result code. The goods list feeds the choice of
 * goods for an evaluation, swapping in spec detail text row by row.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public class MPEvaluationLogService
        : ServiceBase
    {

        /// <summary>
        /// 评价管理
        /// </summary>
        private readonly IMPEvaluateLogRepository _MPEvaluateLogRepository;
        /// <summary>
        /// Used only to look up spec detail text for the goods list.
        /// </summary>
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;

        public MPEvaluationLogService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Both repositories share the base unit of work's contexts, so `_UnitOfWork.Commit()`
            // saves changes made through either one.
            _MPEvaluateLogRepository = new MPEvaluateLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 查询评价记录信息

        /// <summary>
        /// `page` is 1-based. `total` receives the row count before LIMIT, and `filterDto.Key` is
        /// the only value sent as a query parameter.
        /// </summary>
        public List<EvaluateLogListDto> GetEvaluateLogPage(int page, int rows, EvaluateLogListFilterDto filterDto, out int total)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" select el.Id,el.Content,el.OverallScore,el.ServiceAttitude,el.LogisticsService,el.State,el.BillCode,  ");
            sb.Append(" el.CreateTime,el.EvaluateImgs,mc.Id MemID,mc.CardName,mc.Mobile,el.GoodsID,gs.GoodsName ");
            sb.Append(" from mp_evaluate_log el ");
            // The member join also needs matching CompID and AppType 1. An evaluation with no such
            // member still appears, with null member and card columns.
            sb.Append(" LEFT JOIN wx_member wm ON el.OpenID=wm.OpenID AND el.CompID=wm.CompID and wm.AppType=1 ");
            sb.Append(" LEFT JOIN tbl_member_card mc ON wm.MemID=mc.Id and wm.CompID=mc.CompID  ");
            sb.Append(" LEFT JOIN tbl_goods gs ON el.GoodsID=gs.Id and el.CompID=gs.CompID  ");
            sb.AppendFormat(" where el.CompID={0} ", _WorkContext.CompID);
            // `filterDto.Type` chooses which columns the key is matched against. Any other Type
            // adds no key condition, even when a key is given.
            if (!string.IsNullOrWhiteSpace(filterDto.Key))
            {
                if (filterDto.Type == 1)
                {
                    // Goods code must match exactly, while the goods name matches the key as a
                    // substring through `@LikeKey`.
                    sb.Append(" and (gs.GoodsCode=@Key or gs.GoodsName like @LikeKey) ");
                }
                else if (filterDto.Type == 2)
                {
                    sb.Append(" and (mc.CardID=@Key or mc.Mobile=@Key or mc.CardName like @LikeKey) ");
                }
                else if (filterDto.Type == 3)
                {
                    sb.Append(" and el.BillCode=@Key ");
                }
            }

            // Values of 0 or below skip the bound. The lower bound is exclusive and the upper
            // bound is inclusive.
            if (filterDto.BTime > 0)
                sb.AppendFormat(" and el.CreateTime>{0} ", filterDto.BTime);

            if (filterDto.ETime > 0)
                sb.AppendFormat(" and el.CreateTime<={0} ", filterDto.ETime);

            // A value of 99 leaves the score filter off, and so does a State of 99 below. Any
            // other value must match exactly.
            if (filterDto.OverallScore != 99)
            {
                sb.AppendFormat(" and el.OverallScore={0} ", filterDto.OverallScore);
            }
            if (filterDto.State != 99)
            {
                sb.AppendFormat(" and el.State={0} ", filterDto.State);
            }

            sb.Append(" order by el.CreateTime desc ");

            // Pages 0 and 1 both start at offset 0. For example, page 3 with 20 rows gives LIMIT
            // 40,20.
            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // The filtered query is wrapped so that SQL_CALC_FOUND_ROWS applies to it. The second
            // statement, FOUND_ROWS(), returns the full match count that `GetPaged` places in
            // `total`.
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " +
                limit +
                " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // `LikeKey` wraps the key in %, so "tea" matches "green tea cup". Both parameters are
            // passed even when no key condition uses them.
            var param = new { Key = filterDto.Key, LikeKey = "%" + filterDto.Key + "%" };
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<EvaluateLogListDto>(sql, out total, param);
        }


        /// <summary>
        /// Sets State to whatever value is passed, so the same call can both hide and restore a
        /// record. Lookup is scoped to the current company.
        /// </summary>
        public ToResultJson HideEvaluationLog(string id, int state)
        {
            var res = new ToResultJson();

            var info = _MPEvaluateLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (info == null)
            {
                return new ToResultJson(0, "009905", I18n.T("评价信息不存在"));
            }
            info.State = state;
            _MPEvaluateLogRepository.Update(info);
            // The log below is written on both success and failure, with the commit outcome stored
            // as its status byte.
            res.status = _UnitOfWork.Commit() ? (int)YesOrNo.Yes : (int)YesOrNo.No;
            CreateLog(null, info, ActionsType.Modify, I18n.T("评价管理"), "屏蔽评价信息", (byte)res.status);

            if (res.status == (int)YesOrNo.Yes)
            {
                return new ToResultJson((int)YesOrNo.Yes, "000000");
            }
            else
            {

                return new ToResultJson((int)YesOrNo.No, "009902");
            }
        }

        /// <summary>
        /// 删除评价
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson DeleteEvaluationLog(string id)
        {
            var res = new ToResultJson();

            var info = _MPEvaluateLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            if (info == null)
            {
                return new ToResultJson(0, "009905", I18n.T("评价信息不存在"));
            }
            // The record is handed to the repository's Delete, unlike freight templates, which are
            // marked removed and updated.
            _MPEvaluateLogRepository.Delete(info);
            res.status = _UnitOfWork.Commit() ? (int)YesOrNo.Yes : (int)YesOrNo.No;
            CreateLog(null, info, ActionsType.Remove, I18n.T("评价管理"), "删除评价信息", (byte)res.status);

            if (res.status == (int)YesOrNo.Yes)
            {
                return new ToResultJson((int)YesOrNo.Yes, "000000");
            }
            else
            {

                return new ToResultJson((int)YesOrNo.No, "009902");
            }
        }

        /// <summary>
        /// 创建评价
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson CreateEvaluationLog(EvaluateLogInputDto inputDto)
        {
            var res = new ToResultJson();
            var add = new MPEvaluateLog();

            // Properties are copied from the input first, so the assignments below override any
            // same-named values the caller sent.
            add.InjectFrom(inputDto);
            add.Id = IdWorker.Current.nextId();
            // The bill code is derived from the new Id, so Id must be set before this call.
            add.BillCode = SingleNumGenerator.AutoGenerateBillCode(add.Id, BillTypeEnum.AG);
            add.CompID = _WorkContext.CompID;
            // New records start with State set to No and an empty OpenID. The list query's member
            // join therefore only matches a member whose OpenID is also empty.
            add.State = (int)YesOrNo.No;
            add.OpenID = "";

            _MPEvaluateLogRepository.Create(add);
            res.status = _UnitOfWork.Commit() ? (int)YesOrNo.Yes : (int)YesOrNo.No;
            CreateLog(null, add, ActionsType.Add, I18n.T("新增评价"), "", (byte)res.status);
            if (res.status == (int)YesOrNo.Yes)
            {
                return new ToResultJson((int)YesOrNo.Yes, "000000");
            }
            else
            {
                return new ToResultJson((int)YesOrNo.No, "009902");
            }
        }

        public ToResultJson UpdateEvaluationLog(EvaluateLogInputDto inputDto)
        {
            var res = new ToResultJson();

            var info = _MPEvaluateLogRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);

            if (info == null)
            {
                return new ToResultJson(0, "009905", I18n.T("评价信息不存在"));
            }

            // The copy is taken before injection so the log can record the values as they were
            // before the change.
            var beforeInfo = info.DeepCopyByReflect();
            // Every input property with a matching name overwrites the stored value.
            info.InjectFrom(inputDto);
            _MPEvaluateLogRepository.Update(info);
            res.status = _UnitOfWork.Commit() ? (int)YesOrNo.Yes : (int)YesOrNo.No;
            CreateLog(beforeInfo, info, ActionsType.Modify, I18n.T("修改评价信息"), "", (byte)res.status);
            if (res.status == (int)YesOrNo.Yes)
            {
                return new ToResultJson((int)YesOrNo.Yes, "000000");
            }
            else
            {
                return new ToResultJson((int)YesOrNo.No, "009902");
            }
        }
        #endregion

        #region 评价商品列表

        /// <summary>
        /// Lists on-shelf, undeleted goods stocked in the current shop, one row per stock row,
        /// paged like the evaluation list.
        /// </summary>
        public List<EvaluationGoodsDto> GetEvaluationGoodsPage(int page, int rows, string key, out int total)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" SELECT g.Id GoodsID,g.GoodsCode,g.GoodsName,s.SpecsId,g.SpecsName ");
            sb.Append(" FROM tbl_goods g LEFT JOIN tbl_goods_stock s ON s.GoodsID= g.Id and s.CompID=g.CompID ");
            sb.Append(" LEFT JOIN mp_mall_shelves_goods m ON m.GoodsID=g.Id and g.CompID=m.CompID ");
            // Because the shelf status and shop conditions sit in WHERE, goods with no matching
            // stock or shelf row drop out despite the LEFT JOINs.
            sb.AppendFormat(" WHERE m.ShelvesStatus=1 and g.IsDelete=0 and g.CompID={0} and s.ShopID=@ShopID ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                // Goods code and name code must match exactly, while the name matches as a
                // substring.
                sb.Append(" and (g.GoodsCode=@Key or g.GoodsName like @LikeKey or g.NameCode=@Key) ");
            }

            sb.Append(" order by g.CreateTime desc  ");

            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " +
                limit +
                " ; SELECT FOUND_ROWS() as total;";
            total = 0;

            // The shop comes from `_WorkContext.MShopID`, so results depend on the caller's
            // current shop.
            var param = new { ShopID = _WorkContext.MShopID, Key = key, LikeKey = "%" + key + "%" };
            var list = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<EvaluationGoodsDto>(sql, out total, param);
            // A null or empty result is turned into a new empty list, so callers never receive
            // null.
            if (list == null || !list.Any())
                return new List<EvaluationGoodsDto>();

            foreach (var item in list)
            {
                if (!string.IsNullOrEmpty(item.SpecsId))
                {
                    // Single is given an id and the company; a missing or deleted spec row yields
                    // null and the row keeps its goods spec name. This runs one query per listed row.
                    item.SpecsName = _GoodsSpecsRepository.Single(p => p.Id == item.SpecsId && p.CompID == _WorkContext.CompID && p.IsDelete == (int)YesOrNo.No, true)?.SpecsDetail ?? item.SpecsName;
                }
            }


            return list;
        }

        #endregion
    }
}
