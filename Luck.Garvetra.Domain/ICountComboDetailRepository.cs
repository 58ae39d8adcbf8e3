using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of CountComboDetail records, read and written through the generic read/write repository.
    /// </summary>
    public interface ICountComboDetailRepository : IGenericRepositoryOfAllowRW<CountComboDetail>
    {
    }
}
