namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The balance a revoked deposit is given back to, by its payment code (006, 007, 008, 011),
    /// with UpdateMemberMoney's account numbers.
    /// </summary>
    public enum MemberPayType
    {
        ALiPayInDaily = 1,
        WeChatPayInDaily = 2,
        UnionPayInDaily = 3,
        HuiYuanBao = 4
    }
}
