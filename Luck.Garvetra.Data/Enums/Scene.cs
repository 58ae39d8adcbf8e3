namespace Luck.Garvetra.Data.Enums
{
    /// <summary>ActType of an activity (tbl_activity) as the registration looks up its gifts: 3 the new-member gift, 4 the referral gift.</summary>
    public enum Scene
    {
        MemberRegGift = 3,
        RefRegGift = 4
    }
}
