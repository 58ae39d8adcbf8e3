namespace Luck.Garvetra.Application
{
    /// <summary>IsGift of a goods row: 0 goods on sale, 1 gift.</summary>
    public enum GoodsIsGiftType
    {
        Origin = 0,
        Gift = 1
    }
}
