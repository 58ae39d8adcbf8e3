namespace Luck.Garvetra.Application
{
    /// <summary>The goods export's filter modes: 0 by key, 1 the advanced filter, 2 by goods type in this shop, 3 by stock below a number.</summary>
    public enum EnumIsAdvancedFilter
    {
        No = 0,
        Yes = 1,
        Yes2 = 2,
        Yes3 = 3
    }
}
