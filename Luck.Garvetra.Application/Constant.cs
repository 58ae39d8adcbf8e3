using Luck.Garvetra.Core;

namespace Luck.Garvetra.Application
{
    /// <summary>The reply codes under the names the gift-card pieces use.</summary>
    public static class Constant
    {
        public const string ResultCode_000000 = ResultCodes._000000;
        public const string ResultCode_009902 = ResultCodes._009902;
        public const string ResultCode_140001 = ResultCodes._140001;
    }
}
