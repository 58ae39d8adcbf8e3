/*
 * Returns, for the current company, every OrderVenueTime row that belongs to one venue detail
 * record, wrapped in a result with status 1. The constructor builds the repository over the unit
 * of work's write and read contexts, and GetAllByID filters on VenueDetailID and CompID together.
 */
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.IRepository;
using Luck.Weixin.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.SMS;
using Luck.Common.Extensions;
using System.Web;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 所属模块:订单领域服务
    /// 功能描述:OrderVenueTime服务类
    /// </summary>
    public class OrderVenueTimeService : ServiceBase
    {
        private  readonly IOrderVenueTimeRepository _OrderVenueTimeRepository;

        #region 构造函数

        public OrderVenueTimeService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _OrderVenueTimeRepository   = new OrderVenueTimeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion

        #region 根据ID获取细表中的详情
        /// <summary>
        /// 根据表ID获取细表中的详情
        /// </summary>
        public ToResultJson GetAllByID(string id)
        {
            ToResultJson result = new ToResultJson();
            result.status = 1;
            result.code = "000000";
            // Status 1 and code "000000" are set before the query and are kept even when no row
            // matches, so callers must inspect data to tell found from not found.
            result.data = _OrderVenueTimeRepository.Get(x => x.VenueDetailID == id && x.CompID == _WorkContext.CompID);
            return result;
        }
        #endregion
    }
}
