namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序首页拼团设置
/// </summary>
public class MpHomeSettingGroup
{
    /// <summary>
    /// 主键编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 拼团活动编号
    /// </summary>        
    public string GroupActivityID { get; set; }

    /// <summary>
    /// 公司编码
    /// </summary>        
    public int CompID { get; set; }
}
