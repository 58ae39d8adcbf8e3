namespace Luck.Garvetra.Application
{
    /// <summary>The shelf GetOnShelfGoodsIds works out: 1 the online mall.</summary>
    public enum OnlineGoodsType
    {
        Mall = 1
    }
}
