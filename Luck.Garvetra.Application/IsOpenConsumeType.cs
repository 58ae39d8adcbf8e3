namespace Luck.Garvetra.Application
{
    /// <summary>The state switch of a message template or alliance: 1 on.</summary>
    public enum IsOpenConsumeType
    {
        IsOpen = 1
    }
}
