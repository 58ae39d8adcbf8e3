namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ChangeType of a count-card change log under the advance-charge service's names, by
    /// CountChangeTypeEnum's numbers: a count taken by a deposit is a consumption (3), a count
    /// given back a revoked consumption (4).
    /// </summary>
    public enum MemberCountChangeTypeEnum
    {
        ConsumeCount = 3,
        预付款抵扣 = 3,
        ReturnCount = 4,
        Cancel = 4,
        预付款抵扣退还 = 4
    }
}
