namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Result status: 1 success.
    /// </summary>
    public enum ResultTypeEnum
    {
        Success = 1
    }
}
