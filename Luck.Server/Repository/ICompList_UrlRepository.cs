using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    /// <summary>
    /// Repository of CompList_Url records, read and written through the generic read/write repository.
    /// </summary>
    public interface ICompList_UrlRepository : IGenericRepositoryOfAllowRW<CompList_Url>
    {
    }
}
