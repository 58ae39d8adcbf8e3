namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     订单通知设置
/// </summary>
public class MpOrderNotice
{
    /// <summary>
    /// 主键
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 是否开启短信通知（1：是）
    /// </summary>        
    public int IsSMS { get; set; }

    /// <summary>
    /// 是否开启语音通知（1：是）
    /// </summary>        
    public int IsVoice { get; set; }

    /// <summary>
    /// 是否开启小程序推送（1：是）
    /// </summary>        
    public int IsProgram { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 账户
    /// </summary>        
    public string Uid { get; set; }
}
