namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     油品优惠特殊规则
/// </summary>
public class OilsDiscountSpecrule : GarvetraModifyEntityBase
{
    /// <summary>
    /// 会员级别编号
    /// </summary>        
    public string LevelID { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string OilGoodID { get; set; }

    /// <summary>
    /// 油品品类编号
    /// </summary>        
    public string OilID { get; set; }

    /// <summary>
    /// 消费门槛/数量
    /// </summary>        
    public decimal ConsumThreshold { get; set; }

    /// <summary>
    /// 折扣类型
    /// </summary>        
    public int ConsumType { get; set; }

    /// <summary>
    /// 折扣价
    /// </summary>        
    public decimal ConsumMoney { get; set; }

    /// <summary>
    /// 积分类型
    /// </summary>        
    public int PointType { get; set; }

    /// <summary>
    /// 积分
    /// </summary>        
    public decimal Point { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }

    /// <summary>
    /// 消费门槛类型
    /// </summary>        
    public int ThresholdType { get; set; }
}
