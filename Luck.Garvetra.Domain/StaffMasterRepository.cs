/*
 * Binds GenericRepositoryOfAllowRW to StaffMaster entities, passing context and readContext to the
 * base unchanged and adding no members; TContext needs a parameterless constructor.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 会员与员工关系
    /// </summary>
    public class StaffMasterRepository<TContext> : GenericRepositoryOfAllowRW<TContext, StaffMaster>, IStaffMasterRepository
       where TContext : global::System.Data.Entity.DbContext, new()
    {
        public StaffMasterRepository(TContext context, TContext readContext) : base(context, readContext)
        {
        }
    }
}
