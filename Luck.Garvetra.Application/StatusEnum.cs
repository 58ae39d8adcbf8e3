namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The status numbers a ToResultJson carries, and the on/off of a print template part (1 on),
    /// as int constants: the callers pass them as the status itself.
    /// </summary>
    public static class StatusEnum
    {
        public const int Fail = 0;
        public const int Failed = 0;
        public const int Success = 1;
        public const int Enable = 1;
    }
}
