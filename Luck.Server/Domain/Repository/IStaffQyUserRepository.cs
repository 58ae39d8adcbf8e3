using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    /// <summary>
    /// Repository of StaffQyUser records, read and written through the generic read/write repository.
    /// </summary>
    public interface IStaffQyUserRepository : IGenericRepositoryOfAllowRW<StaffQyUser>
    {
    }
}
