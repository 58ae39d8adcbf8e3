/*
 * Provides read access to the current company's specification list rows through one repository
 * built on the shared unit of work.
 */
using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System.Collections.Generic;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 规格设置列
    /// </summary>
    public class GoodsSpecsListService : ServiceBase
    {
        /// <summary>
        /// 规格设置列
        /// </summary>
        private readonly IGoodsSpecsListRepository _GoodsSpecsListRepository;

        public GoodsSpecsListService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsSpecsListRepository = new GoodsSpecsListRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public List<GoodsSpecsList> GetAll()
        {
            // Returns every row of the current company, soft-deleted ones included, and queries
            // again on each call with no caching.
            return _GoodsSpecsListRepository.Get(m => m.CompID == _WorkContext.CompID, null, false);
        }
    }
}
