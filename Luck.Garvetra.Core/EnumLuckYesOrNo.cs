namespace Luck.Garvetra.Core
{
    /// <summary>The 1/0 switches of the system arguments (GoodsIsSharedBetweenShop...): 1 yes, 0 no.</summary>
    public enum EnumLuckYesOrNo
    {
        No = 0,
        Yes = 1
    }
}
