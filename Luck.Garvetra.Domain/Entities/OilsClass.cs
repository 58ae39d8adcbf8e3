namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     油品分类设置
/// </summary>
public class OilsClass : GarvetraModifyEntityBase
{
    /// <summary>
    /// 油品分类
    /// </summary>        
    public string ClassID { get; set; }

    /// <summary>
    /// 限制会员等级方式
    /// </summary>        
    public int LimitLevelWay { get; set; }

    /// <summary>
    /// 限制会员等级
    /// </summary>        
    public string LimitLevel { get; set; }
}
