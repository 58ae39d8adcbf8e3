namespace Luck.Garvetra.Core
{
    /// <summary>ToResultJson.status of a refused request.</summary>
    public static class ResultStatus
    {
        public const int fail = 0;
    }
}
