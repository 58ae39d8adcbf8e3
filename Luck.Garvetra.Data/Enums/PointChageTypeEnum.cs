namespace Luck.Garvetra.Data.Enums
{
    /// <summary>The point log type of the points a top-up gives (PointChangeTypeEnum.ActivityGive, 充值有礼).</summary>
    public enum PointChageTypeEnum
    {
        TOPUPGift = 8
    }
}
