namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序商城营销拼团参团记录表
/// </summary>
public class MpGroupBuyingLog
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 拼团编号
    /// </summary>        
    public string GroupID { get; set; }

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
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 开团微信ID
    /// </summary>        
    public string TroupeOpenID { get; set; }

    /// <summary>
    /// 是否是开团
    /// </summary>        
    public byte IsTroupe { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 公司ID
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 记录状态 0 拼团中 1 拼团成功 2拼团失败
    /// </summary>        
    public int State { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>        
    public string BillCode { get; set; }
}
