namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     首页签到 小程序签到活动规则表
/// </summary>
public class MpSignRule
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 是否开启（0：否，1：是）
    /// </summary>        
    public byte IsOpen { get; set; }

    /// <summary>
    /// 有效期开始时间
    /// </summary>        
    public long StartTime { get; set; }

    /// <summary>
    /// 有效期开始时间
    /// </summary>        
    public long EndTime { get; set; }

    /// <summary>
    /// 是否开启每日签到（0：否，1：是）
    /// </summary>        
    public int IsDaySign { get; set; }

    /// <summary>
    /// 签到积分
    /// </summary>        
    public decimal SignPoint { get; set; }

    /// <summary>
    /// 是否开启连续签到（0：否，1：是）
    /// </summary>        
    public byte IsContinuitySign { get; set; }

    /// <summary>
    /// 连续签到奖励规则
    /// </summary>        
    public string ContinuitySignRule { get; set; }

    /// <summary>
    /// 签到规则说明
    /// </summary>        
    public string SignRule { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>        
    public long? ModifyTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>        
    public string ModifyUid { get; set; }
}
