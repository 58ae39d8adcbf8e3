namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     油品优惠设置
/// </summary>
public class OilsDiscount : GarvetraModifyEntityBase
{
    /// <summary>
    /// 会员级别编号
    /// </summary>        
    public string LevelID { get; set; }

    /// <summary>
    /// 油品规则方式
    /// </summary>        
    public int ConsumType { get; set; }

    /// <summary>
    /// 折扣价
    /// </summary>        
    public decimal ConsumMoney { get; set; }

    /// <summary>
    /// 赠送积分方式
    /// </summary>        
    public int PointType { get; set; }

    /// <summary>
    /// 积分
    /// </summary>        
    public decimal Point { get; set; }

    /// <summary>
    /// 是否只限车牌
    /// </summary>        
    public int IsCanOnlyPlateNumber { get; set; }
}
