namespace Luck.Garvetra.Application
{
    /// <summary>Which of a member's coupons to list: 0 unused, 1 used, 2 expired.</summary>
    public enum MemberConponEnum
    {
        NOT_USED = 0,
        USED = 1,
        EXPIRE = 2
    }
}
