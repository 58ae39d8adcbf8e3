namespace Luck.Garvetra.Application
{
    /// <summary>Source of the top-up order written for a new member's opening balance, as MemCardService.SaveMemberManagement sets it from the registration source (0 from 0, 3 from 1/3, 4 from 2/4, 5 from 5, 1 from 6, 2 from 7).</summary>
    public enum TopUpSource
    {
        Pos = 0,
        Subtenancy = 1,
        NewPos = 2,
        WechatBackstage = 3,
        AppBackstage = 4,
        EmployeeRecommendReg = 5
    }
}
