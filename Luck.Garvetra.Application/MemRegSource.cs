namespace Luck.Garvetra.Application
{
    /// <summary>RegSource of a member card (tbl_member_card) under the names the registration piece switches on; the pairs 1/3 and 2/4 and the singles 0, 5, 6, 7 are the groups the registration pieces give the same top-up source.</summary>
    public enum MemRegSource
    {
        PosReg = 0,
        WeixinShopReg = 1,
        WeixinScanRecommendReg = 2,
        AppShopReg = 3,
        AppScanRecommendReg = 4,
        EmployeeRecommendReg = 5,
        Subtenancy = 6,
        new_pos = 7
    }
}
