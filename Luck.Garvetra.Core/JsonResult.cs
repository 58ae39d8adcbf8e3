namespace Luck.Garvetra.Core
{
    /// <summary>ToResultJson.status of a successful reply.</summary>
    public static class JsonResult
    {
        public const int Success = 1;
    }
}
