/*
 * Creates a recharge-count detail repository from the unit of work's write and read contexts when
 * the service is constructed. The class holds that repository in a private field and defines no
 * methods that use it.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO.Order;
using System.Data.SqlClient;

namespace Luck.Garvetra.Application
{
    public class RechargeCountDetailService : ServiceBase
    {
        private readonly IRechargeCountDetailRepository _RechargeCountDetailRepository;
        public RechargeCountDetailService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _RechargeCountDetailRepository = new RechargeCountDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}
