namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Result status by name: 0 failure.
    /// </summary>
    public static class RespondType
    {
        public const int Error = 0;
    }
}
