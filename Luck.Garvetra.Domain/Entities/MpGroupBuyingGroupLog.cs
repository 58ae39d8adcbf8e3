namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序商城营销拼团参团记录表
/// </summary>
public class MpGroupBuyingGroupLog
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 拼团设置编号
    /// </summary>        
    public string GroupSettingID { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 商品数量
    /// </summary>        
    public decimal GoodsNumber { get; set; }

    /// <summary>
    /// 组团数量
    /// </summary>        
    public int GroupNumber { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 拼团成功时间
    /// </summary>        
    public long? GroupTime { get; set; }

    /// <summary>
    /// 拼团状态：0拼团中 1拼团成功 2拼团失败
    /// </summary>        
    public byte GroupState { get; set; }

    /// <summary>
    /// 拼团有效时间
    /// </summary>        
    public decimal GroupEffectiveTime { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 活动名称
    /// </summary>        
    public string ActivityName { get; set; }

    /// <summary>
    /// 成团人数
    /// </summary>        
    public int MemberNumber { get; set; }
}
