namespace Luck.Garvetra.Application
{
    /// <summary>Device state of a venue that has no device (beside SharedYesOrNoEnum's 0 off and 1 on).</summary>
    public enum SharedNotHaveEnum
    {
        SharedNotHaveValue = 2
    }
}
