namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The result codes of Lan/zh_CN.config as the shift-turnover statistics name them: code plus the code.
    /// </summary>
    public static class ErrorCode
    {
        public const string code000000 = "000000";
    }
}
