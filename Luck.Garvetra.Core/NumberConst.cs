namespace Luck.Garvetra.Core
{
    /// <summary>The numbers the services write as a reply status and a log result: 1 success, 0 failure.</summary>
    public static class NumberConst
    {
        public const int Zero = 0;
        public const int One = 1;
    }
}
