namespace Luck.Garvetra.Core
{
    /// <summary>A price-change rule RulesType: 1 a time-limited price, 2 a special price from a set time.</summary>
    public enum OilsPriceChangeRulesTypeEnum
    {
        LIMIT = 1,
        SPECIAL = 2
    }
}
