using Luck.Common.Core;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Repository
{
    /// <summary>
    /// Repository of AppImage records, read and written through the generic read/write repository.
    /// </summary>
    public interface IAppImageRepository : IGenericRepositoryOfAllowRW<AppImage>
    {
    }
}
