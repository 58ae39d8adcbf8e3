namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     收件人信息表
/// </summary>
public class MPDeliveryInfo
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 收件人姓名
    /// </summary>        
    public string DeliveryName { get; set; }

    /// <summary>
    /// 收件人手机号
    /// </summary>        
    public string DeliveryMobile { get; set; }

    /// <summary>
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }
}
