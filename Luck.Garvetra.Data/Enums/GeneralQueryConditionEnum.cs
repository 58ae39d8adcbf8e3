namespace Luck.Garvetra.Data.Enums
{
    /// <summary>Type of a cashier goods query (the cases of GoodsInfoService.GetGoodsConsumeListPage): 1 all goods by name, 3 a member's count goods (needs MemID), 4 by code (needs Key).</summary>
    public enum GeneralQueryConditionEnum
    {
        商品名称 = 1,
        会员 = 3,
        自定义 = 4
    }
}
