namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a count-card change log: counts given back when a deposit is revoked (CountChangeTypeEnum 4).</summary>
    public enum CountCardChangeLogType
    {
        PrepayCountRefundCard = 4
    }
}
