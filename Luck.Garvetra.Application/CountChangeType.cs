using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a count log: the counts a new member opens with.</summary>
    public enum CountChangeType
    {
        InitializeConsumption = (int)CountChangeTypeEnum.RechargeCount
    }
}
