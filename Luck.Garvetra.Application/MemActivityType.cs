namespace Luck.Garvetra.Application
{
    /// <summary>ActType of an activity (tbl_activity): 3 the new-member gift, 4 the referral gift.</summary>
    public enum MemActivityType
    {
        新注册会员活动 = 3,
        推广回馈 = 4
    }
}
