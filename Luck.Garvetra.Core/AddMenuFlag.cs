namespace Luck.Garvetra.Core
{
    /// <summary>A kitchen print OrderMain: 0 the order itself, 1 dishes added to it.</summary>
    public enum AddMenuFlag
    {
        订单信息 = 0,
        加菜信息 = 1
    }
}
