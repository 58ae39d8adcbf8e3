namespace Luck.Garvetra.Application
{
    /// <summary>ChangeType of a count-card change log: 3 spent in a consumption (CountChangeTypeEnum.GoodsConsume).</summary>
    public enum CardCountChangeTypeEnum
    {
        Expend = 3
    }
}
