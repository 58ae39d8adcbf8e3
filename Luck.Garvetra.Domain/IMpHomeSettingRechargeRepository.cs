using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// Repository of MpHomeSettingRecharge records, read and written through the generic read/write repository.
    /// </summary>
    public interface IMpHomeSettingRechargeRepository : IGenericRepositoryOfAllowRW<MpHomeSettingRecharge>
    {
    }
}
