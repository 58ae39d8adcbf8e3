namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a balance log under the withdrawal's name: 3 cashed out (MoneyChangeTypeEnum.ToCash).</summary>
    public enum MoneyLogType
    {
        Cash = 3
    }
}
