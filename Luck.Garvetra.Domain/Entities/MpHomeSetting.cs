namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序首页设置
/// </summary>
public class MpHomeSetting : GarvetraModifyEntityBase
{
    /// <summary>
    /// 是否启用优惠券
    /// </summary>        
    public byte IsCoupon { get; set; }

    /// <summary>
    /// 是否启用限时秒杀
    /// </summary>        
    public byte IsFlashSale { get; set; }

    /// <summary>
    /// 商品显示行数
    /// </summary>        
    public int GoodRowNumber { get; set; }

    /// <summary>
    /// 是否关闭首页
    /// </summary>        
    public byte IsClosed { get; set; }
}
