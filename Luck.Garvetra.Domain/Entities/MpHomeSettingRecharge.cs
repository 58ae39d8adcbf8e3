namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序首页储值活动维护
/// </summary>
public class MpHomeSettingRecharge
{
    /// <summary>
    /// 主键编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 活动编号
    /// </summary>        
    public string ActivityID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
