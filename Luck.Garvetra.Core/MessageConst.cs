namespace Luck.Garvetra.Core
{
    /// <summary>The reply codes of adds and edits, named after the code they carry (000000 done, 009902 not saved).</summary>
    public static class MessageConst
    {
        public const string AddSucceed_000000 = "000000";
        public const string AddFail_009902 = "009902";
        public const string UpdateSucceed_000000 = "000000";
        public const string UpdateFail_009902 = "009902";
    }
}
