/*
 * Records buyers' reviews of completed mall orders and lists reviews one page at a time. Create
 * checks the order in the order log, moves it to the reviewed status and adds one review row per
 * reviewed product, all in one commit. GetList builds a filter and sort clause and hands it, with
 * a subquery that joins each review to the member card, to the Dapper helper for paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.WeChat;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微商城评价 服务类
    /// </summary>
    public class WxMallEvaluationService : ServiceBase
    {
        private readonly IWxMallEvaluationRepository _wx_mall_evaluationRepository;
        private readonly IOrderLogRepository _OrderLogRepository;
        /// <summary>
        /// Reads through the context's read connection string with the MySql dialect. GetList uses
        /// it for paged queries.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// 构造函数
        /// </summary>
        public WxMallEvaluationService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _wx_mall_evaluationRepository = new WxMallEvaluationRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        /// <summary>
        /// 评价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson Create(WxMallEvaluationInputDto dto)
        {
            ToResultJson resultJson = new ToResultJson();

            // A submission with no product reviews is rejected before any database lookup.
            if (!dto.GoodsEvals.Any())
            {
                return new ToResultJson(0, "151301");//请填写订单评价
            }

            // The order is found by company and bill code. The checks that follow require a mall
            // delivery or store pickup order whose status is 3.
            var exist = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == dto.BillCode, true);
            if (exist == null)
            {
                return new ToResultJson(0, "151302");//订单不存在
            }
            if (exist.OrderType != (int)OrderType.WxMallDeliver && exist.OrderType != (int)OrderType.WxMallPickup)
            {
                return new ToResultJson(0, "151303");//订单类型不是微商城快递或门店自提
            }
            if (exist.Status != 3)
            {
                return new ToResultJson(0, "151304");//订单不是已完成状态
            }
            //订单状态改为已评价状态
            exist.Status = 4;
            _OrderLogRepository.Update(exist);
            // One timestamp is shared by all the rows from this submission, so its reviews can be
            // grouped by CreateTime.
            var timestamp = DateTime.Now.ToLongValue();
            foreach (var item in dto.GoodsEvals)
            {
                // The logistics and service-attitude scores are given once per order and copied
                // into every product row. Quality, content and anonymity come from each product
                // review.
                var eval = new WxMallEvaluation
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = _WorkContext.CompID,
                    BillCode = dto.BillCode,
                    CreateTime = timestamp,
                    GoodsID = item.GoodsID,
                    LogisticsService = dto.LogisticsService,
                    ServiceAttitude = dto.ServiceAttitude,
                    CommodityQuality = item.CommodityQuality,
                    Content = item.Content,
                    MemID = dto.MemId,
                    AnonymousEvaluation = item.AnonymousEvaluation
                };
                _wx_mall_evaluationRepository.Create(eval);
            }

            // The order status change and all the review rows are saved in one commit.
            resultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (resultJson.status == 1)
            {
                resultJson.msg = "评价成功";
            }
            else
            {
                resultJson.code = "009902";
                resultJson.msg = "评价失败";
            }
            // The log stores the success or failure message as its description.
            CreateLog(null, dto, ActionsType.update, I18n.T("微商城评价"), resultJson.msg, (byte)resultJson.status);
            return resultJson;
        }
        /// <summary>
        /// 评价列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="filterDto"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<WxMallEvaluationOutputDto> GetList(int page, int rows, out int total,
            WxMallEvaluationFilterDto filterDto, string sort = "CreateTime", bool isAsc = false)
        {
            StringBuilder sb = new StringBuilder();
            // The clause always starts with the company filter, so results never cross companies.
            sb.AppendFormat("CompID = {0}", _WorkContext.CompID);

            if (!string.IsNullOrEmpty(filterDto.GoodsID))
            {
                sb.Append(" AND ");
                // Backslashes are doubled and single quotes are doubled before the value goes
                // inside quotes, so "a'b" becomes 'a''b'.
                sb.AppendFormat("GoodsID = '{0}'", filterDto.GoodsID.Replace("\\", "\\\\").Replace("'", "''"));
            }

            //排序
            if (!string.IsNullOrEmpty(sort))
            {
                // Only a plain identifier is accepted as the sort column. Anything else, for
                // example "Price desc", falls back to CreateTime.
                if (!Regex.IsMatch(sort, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    sort = "CreateTime";
                }
                // The ORDER BY is added to the end of the condition string that is passed to
                // GetPaged.
                sb.AppendFormat(" ORDER BY {0} {1}", sort, isAsc ? "ASC" : "DESC");
            }

            // The subquery is aliased t. LEFT JOIN keeps reviews that have no matching member
            // card, and their card columns are null.
            var sql = "(SELECT a.*,b.CardID,b.CardName,b.Avatar FROM wx_mall_evaluation a LEFT JOIN tbl_member_card b ON a.MemID = b.Id) t";
            // "*".Split(',') gives a one-element array, so every column of t is selected.
            return _GarvetraDapperHelper.Instance.GetPaged<WxMallEvaluationOutputDto>(page, rows, sql, sb.ToString(), out total, "*".Split(','));
        }
    }
}
