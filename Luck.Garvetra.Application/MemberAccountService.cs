/*
 * Looks up member accounts for the current company, matching only rows whose CompID equals the
 * work context's CompID. The constructor builds the repository over the unit of work's write and
 * read contexts, and a MySQL Dapper helper over the read connection string.
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Core;
	using Luck.Common.Utility;
	using Luck.Server.Application;
	using Luck.Garvetra.Domain;
	using Luck.Garvetra.Domain.Entities;
	using Luck.Garvetra.Domain.Repository;
	using System;
    using System.Linq;
    using System.Linq.Expressions;

    public class MemberAccountService : ServiceBase
    {

        private readonly IMemberAccountRepository _MemberAccountRepository;
        GarvetraDapperHelper _GarvetraDapperHelper;

        public MemberAccountService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        public MemberAccount GetByMemID(string memId)
        {
            // Matches the member ID within the current company.
            return _MemberAccountRepository.Single(it => it.CompID == _WorkContext.CompID && it.MemID == memId, false);
        }

        public MemberAccount GetByID(string id)
        {
            return _MemberAccountRepository.Single(it => it.CompID == _WorkContext.CompID && it.Id == id, true);
        }

        public IQueryable<MemberAccount> GetAll()
        {
            // Callers can add further operators to this IQueryable, and the company filter stays
            // in place.
            return _MemberAccountRepository.Filter(p => p.CompID == _WorkContext.CompID);
        }
    }
}
