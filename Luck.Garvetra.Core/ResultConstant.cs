/*
 * Repeats StatusCode's success and error numbers as literals, not as references to them.
 */
namespace Luck.Garvetra.Core
{
    /// <summary>ToResultJson.status: 1 success, 0 refused.</summary>
    public static class ResultConstant
    {
        public const int SUCCESS = 1;
        public const int ERROR = 0;
    }
}
