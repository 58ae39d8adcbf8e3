namespace Luck.Garvetra.Application
{
    /// <summary>GoodsType of an order line: 3 timed goods.</summary>
    public enum GoodsTypeEnums
    {
        Time = 3
    }
}
