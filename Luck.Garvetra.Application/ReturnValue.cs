namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Result status by name: 0 failure.
    /// </summary>
    public static class ReturnValue
    {
        public const int Faild = 0;
    }
}
