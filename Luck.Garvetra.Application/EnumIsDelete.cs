namespace Luck.Garvetra.Application
{
    /// <summary>The IsDelete column: 0 while the row stands.</summary>
    public enum EnumIsDelete
    {
        WhetherFalse = 0
    }
}
