namespace Luck.Garvetra.Application
{
    /// <summary>The company's SMS state (ChainWorkContext.SmsState): 0 closed.</summary>
    public enum SmsState
    {
        Close = 0
    }
}
