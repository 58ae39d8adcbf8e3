namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     加油枪
/// </summary>
public class OilsGun : GarvetraEntityBase
{
    /// <summary>
    /// 油枪编号
    /// </summary>
    public string OilsGunNumber { get; set; }
    /// <summary>
    /// 油品ID
    /// </summary>
    public string OilGoodID { get; set; }

    /// <summary>
    /// 状态（0：停用，1：启用）
    /// </summary>
    public int State { get; set; }

    /// <summary>
    /// 門店編號
    /// </summary>
    public string ShopID { get; set; }
}
