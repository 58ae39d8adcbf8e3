namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     每日签到签到赠送优惠券
/// </summary>
public class MpSignLogConpon
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 签到编号
    /// </summary>        
    public string SignLogID { get; set; }

    /// <summary>
    /// 优惠券规则id
    /// </summary>        
    public string ConponID { get; set; }

    /// <summary>
    /// 优惠券名称
    /// </summary>        
    public string ConponName { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 赠送数量
    /// </summary>        
    public int Qty { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }
}
