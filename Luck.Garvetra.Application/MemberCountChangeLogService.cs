/*
 * Builds a repository for member count change log records over the unit of work's write and read
 * database contexts, and adds no operations of its own.
 */
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;

namespace Luck.Garvetra.Application
{
    public  class MemberCountChangeLogService : ServiceBase
    {
		 private readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository;
        public MemberCountChangeLogService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MemberCountChangeLogRepository = new MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

        } 
    }
}
