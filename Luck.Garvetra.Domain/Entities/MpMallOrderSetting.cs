namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序商城订单设置
/// </summary>
public class MpMallOrderSetting
{
    /// <summary>
    /// 编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 订单取消时间（小时为单位）
    /// </summary>        
    public decimal CancelOrderTime { get; set; }

    /// <summary>
    /// 系统确认收货时间（日为单位）
    /// </summary>        
    public int DeliveryConfirmTime { get; set; }

    /// <summary>
    /// 快递配送收货时间（日为单位）
    /// </summary>        
    public int ExpressConfirmTime { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long? CreateTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>        
    public string CreateUid { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>        
    public long? ModifyTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>        
    public string ModifyUid { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
