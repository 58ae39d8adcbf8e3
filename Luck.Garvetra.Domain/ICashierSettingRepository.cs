using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of CashierSetting records, read and written through the generic read/write repository.
    /// </summary>
    public interface ICashierSettingRepository : IGenericRepositoryOfAllowRW<CashierSetting>
    {
    }
}
