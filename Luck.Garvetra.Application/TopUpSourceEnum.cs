namespace Luck.Garvetra.Application
{
    /// <summary>Source of a top-up order, by OrderSourceEnum's numbers: 4 the member's own WeChat side.</summary>
    public enum TopUpSourceEnum
    {
        会员端 = 4
    }
}
