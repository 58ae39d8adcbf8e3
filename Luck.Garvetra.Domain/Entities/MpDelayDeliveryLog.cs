namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     订单延迟收货日志
/// </summary>
public class MpDelayDeliveryLog
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>        
    public string BillCode { get; set; }

    /// <summary>
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
