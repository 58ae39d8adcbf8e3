namespace Luck.Garvetra.Application
{
    /// <summary>
    /// AuthType of a company's WeChat account: 1 authorised to the agent.
    /// </summary>
    public enum WxAgentOrCustomEnum
    {
        Agent = 1
    }
}
