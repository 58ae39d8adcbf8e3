namespace Luck.Garvetra.Application
{
    /// <summary>Yes/no state of a venue's devices (online, switched on): 0 no, 1 yes.</summary>
    public enum SharedYesOrNoEnum
    {
        No = 0,
        Yes = 1
    }
}
