namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     首页签到 小程序签到记录
/// </summary>
public class MpSignLog
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 会员
    /// </summary>        
    public string MemID { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 赠送积分
    /// </summary>        
    public decimal GivePoint { get; set; }

    /// <summary>
    /// 连续签到天数
    /// </summary>        
    public int ContinuitySignDay { get; set; }

    /// <summary>
    /// 连续签到赠送积分
    /// </summary>        
    public decimal ContinuitySignPoint { get; set; }

    /// <summary>
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 是否作废 0 否 1 是
    /// </summary>        
    public int IsVoid { get; set; }

    /// <summary>
    /// 签到活动开始时间
    /// </summary>        
    public long ActiveStartTime { get; set; }

    /// <summary>
    /// 签到活动结束时间
    /// </summary>        
    public long ActiveEndTime { get; set; }

    /// <summary>
    /// 签到规则
    /// </summary>        
    public string ActiveRule { get; set; }
}
