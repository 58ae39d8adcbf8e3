/*
 * Reads goods spec detail rows for the current company. GetAll queries the repository on each
 * call, with no cache and no filter beyond CompID.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using LuckCache = Luck.Garvetra.Core.LuckCache;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商品模型属性表.
    /// </summary>
    public class GoodsSpecsDetailService : ServiceBase
    {
        private readonly IGoodsSpecsDetailRepository _GoodsSpecsDetailRepository;
        public GoodsSpecsDetailService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GoodsSpecsDetailRepository = new GoodsSpecsDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        public List<GoodsSpecsDetail> GetAll()
        {
            // The CompID filter keeps other companies' rows out, and the list comes back empty
            // when the company has none.
            return _GoodsSpecsDetailRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }
    }
}
