namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     商品明细
/// </summary>
public class OilsGoods : GarvetraModifyEntityBase
{
    /// <summary>
    /// A new goods row may be combined with activities, coupons and discount rules by default,
    /// since all three flags start at 1.
    /// </summary>
    public OilsGoods()
    {
        // The three flags are ints, not bools, so any check on them must compare against 1,
        // matching the other 0/1 fields in this model.
        IsEnjoyActivity = 1;
        IsEnjoyCoupon = 1;
        IsEnjoyDiscount = 1;
    }

    /// <summary>
    /// 店舖编号
    /// </summary>
    public string ShopID { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>
    public string OilGoodID { get; set; }

    /// <summary>
    /// 商品分类
    /// </summary>
    public string ClassID { get; set; }

    /// <summary>
    /// 现价
    /// </summary>
    public decimal UnitPrice { get; set; }

    /// <summary>
    /// 计量单位
    /// </summary>
    public string Unit { get; set; }

    /// <summary>
    /// 采购价
    /// </summary>
    public decimal PurchasePrice { get; set; }

    /// <summary>
    /// 状态:0-禁用,1-启用
    /// </summary>
    public int State { get; set; }

    /// <summary>
    /// 是否启用变价方案
    /// </summary>
    public int IsTimeLimitPriceChange { get; set; }

    /// <summary>
    /// 变价方案id
    /// </summary>
    public long TimeLimitRulesID { get; set; }

    /// <summary>
    /// 优惠价，汽油附表
    /// </summary>
    public decimal OilsSpecial { get; set; }

    /// <summary>
    /// 是否可以同优惠规则一起用
    /// </summary>
    public int IsEnjoyDiscount { get; set; }
    /// <summary>
    /// 是否可以同优惠活动一起用
    /// </summary>
    public int IsEnjoyActivity { get; set; }

    /// <summary>
    /// 是否可以同优惠券一起用
    /// </summary>
    public int IsEnjoyCoupon { get; set; }
}
