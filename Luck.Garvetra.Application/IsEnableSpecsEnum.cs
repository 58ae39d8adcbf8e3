namespace Luck.Garvetra.Application
{
    /// <summary>The goods' on/off switches (IsEnableGoodsFlavor, IsEnable of a spec): 1 on.</summary>
    public enum IsEnableSpecsEnum
    {
        No = 0,
        Yes = 1,
        Active = Yes
    }
}
