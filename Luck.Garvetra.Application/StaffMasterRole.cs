namespace Luck.Garvetra.Application
{
    /// <summary>Role of an enterprise WeChat staff binding: 0 a member, no staff role (1 service advisor and 2 clerk are the staff roles).</summary>
    public enum StaffMasterRole
    {
        会员 = 0
    }
}
