using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Repository
{
    /// <summary>
    /// Repository of QyAuthCode records, read and written through the generic read/write repository.
    /// </summary>
    public interface IQyAuthCodeRepository : IGenericRepositoryOfAllowRW<QyAuthCode>
    {
    }
}
