namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序通知公告设置
/// </summary>
public class MpNotice : GarvetraEntityBase
{
    /// <summary>
    /// 通知标题
    /// </summary>        
    public string Title { get; set; }

    /// <summary>
    /// 通知图片
    /// </summary>        
    public string NoticeImg { get; set; }

    /// <summary>
    /// 通知内容
    /// </summary>        
    public string Content { get; set; }

    /// <summary>
    /// 通知时间
    /// </summary>        
    public long NoticeTime { get; set; }

    /// <summary>
    /// 是否首页置顶 0 否 1 是
    /// </summary>        
    public byte IsTop { get; set; }
}
