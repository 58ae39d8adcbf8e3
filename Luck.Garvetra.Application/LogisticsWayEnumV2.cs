using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>LogisticsWay of a quick payment's order: nothing delivered, taken at the shop (LogisticsWayEnum.PickedUp).</summary>
    public enum LogisticsWayEnumV2
    {
        无需物流 = (int)LogisticsWayEnum.PickedUp
    }
}
