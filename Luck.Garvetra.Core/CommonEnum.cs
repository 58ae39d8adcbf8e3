namespace Luck.Garvetra.Core
{
    /// <summary>Flag columns (IsCustom, IsUsed): 1 yes, 0 no.</summary>
    public enum CommonEnum
    {
        NO = 0,
        YES = 1
    }
}
