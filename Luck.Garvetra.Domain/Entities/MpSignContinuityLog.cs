namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     首页签到  小程序签到连续签到记录表
/// </summary>
public class MpSignContinuityLog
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
    /// 连续签到天数
    /// </summary>        
    public int ContinuitySignDay { get; set; }

    /// <summary>
    /// 连续签到天数总数
    /// </summary>        
    public int ContinuitySignDayTotal { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
