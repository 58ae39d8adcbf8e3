namespace Luck.Garvetra.Application
{
    /// <summary>ActType of the member activities a WeChat member's share and sign-up look for: 3 the new member's gift, 4 the referrer's gift (MemActivityType).</summary>
    public enum MemActLimitType
    {
        AttestationGift = (int)MemActivityType.新注册会员活动,
        RefererFirendGift = (int)MemActivityType.推广回馈
    }
}
