namespace Luck.Garvetra.Application
{
    /// <summary>The result code of a successful reply ("操作成功" in Lan/zh_CN.config).</summary>
    public static class ResultMsg
    {
        public const string Success = "000000";
    }
}
