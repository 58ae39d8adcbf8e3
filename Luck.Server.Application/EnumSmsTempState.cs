namespace Luck.Server.Application
{
    /// <summary>
    /// 短信模板审核状态（0 未审核，1 审核通过，2 未通过）
    /// </summary>
    public enum EnumSmsTempState
    {
        Reject = 2
    }
}
