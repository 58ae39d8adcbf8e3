/*
 * Holds a repository for daily staff commission statistics, built in the constructor over the unit
 * of work's contexts.
 */
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;

namespace Luck.Garvetra.Application
{
    public class DaliyStaffCommissionStatisticsService : ServiceBase
    {
        private readonly IDaliyStaffCommissionStatisticsRepository _DaliyStaffCommissionStatisticsRepository;
        
        public DaliyStaffCommissionStatisticsService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The write and read contexts both come from the base class unit of work.
            this._DaliyStaffCommissionStatisticsRepository = new DaliyStaffCommissionStatisticsRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }
    }
}
