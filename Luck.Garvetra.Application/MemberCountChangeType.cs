using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a count log under the names the card pieces use.</summary>
    public enum MemberCountChangeType
    {
        TopUpCount = (int)CountChangeTypeEnum.RechargeCount,
        OnlinGiveActCount = (int)CountChangeTypeEnum.TopUpGiveRechargeCount
    }
}
