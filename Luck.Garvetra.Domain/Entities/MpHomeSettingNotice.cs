namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序首页通知维护
/// </summary>
public class MpHomeSettingNotice
{
    /// <summary>
    /// 主键编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 通知编号
    /// </summary>        
    public string NoticeID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
