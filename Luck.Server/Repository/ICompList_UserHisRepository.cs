using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    /// <summary>
    /// Repository of CompList_UserHis records, read and written through the generic read/write repository.
    /// </summary>
    public interface ICompList_UserHisRepository : IGenericRepositoryOfAllowRW<CompList_UserHis>
    {
    }
}
