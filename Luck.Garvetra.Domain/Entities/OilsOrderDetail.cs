using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities;
/// <summary>
/// Detail row for an oil order. It derives from EntityBase&lt;string&gt; rather than a Garvetra
/// base, so CompID and CreateTime are declared here instead of being inherited.
/// </summary>
public class OilsOrderDetail : EntityBase<string>
{
    /// <summary>
    /// 订单编号
    /// </summary>        
    public string OrderID { get; set; }

    /// <summary>
    /// 订单编号
    /// </summary>        
    public string OrderCode { get; set; }

    /// <summary>
    /// 活动编号
    /// </summary>        
    public string OilsID { get; set; }

    /// <summary>
    /// 油分类编号
    /// </summary>        
    public string OilsClassID { get; set; }

    /// <summary>
    /// 油分类名称
    /// </summary>        
    public string OilsClassName { get; set; }

    /// <summary>
    /// 商品名称
    /// </summary>        
    public string GoodsName { get; set; }

    /// <summary>
    /// 加油机ID
    /// </summary>        
    public string OilGunID { get; set; }

    /// <summary>
    /// 油枪编号
    /// </summary>        
    public string OilGunNum { get; set; }

    /// <summary>
    /// 优惠信息
    /// </summary>        
    public string DiscountInfo { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }
}
