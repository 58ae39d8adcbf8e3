namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Result codes by name: 009904 a required field left empty.
    /// </summary>
    public static class RespondCode
    {
        public const string InsufficientField = "009904";
    }
}
