namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     配送规则设置
/// </summary>
public class MPDeliveryRuleSetting
{
    /// <summary>
    /// 主键
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 是否允许自提
    /// </summary>        
    public int IsSelfTaking { get; set; }

    /// <summary>
    /// 是否开启快递
    /// </summary>        
    public int IsExpressDelivery { get; set; }

    /// <summary>
    /// 是否包邮
    /// </summary>        
    public int IsFree { get; set; }

    /// <summary>
    /// 金额门槛
    /// </summary>        
    public decimal FreeMinlimit { get; set; }

    /// <summary>
    /// 是否开启同城配送
    /// </summary>        
    public int IsCityDelivery { get; set; }

    /// <summary>
    /// 同城配送范围
    /// </summary>        
    public decimal RangeDelivery { get; set; }

    /// <summary>
    /// 起送金额
    /// </summary>        
    public decimal DeliveryMoney { get; set; }

    /// <summary>
    /// 配送费用
    /// </summary>        
    public decimal DeliveryFee { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long? CreateTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>        
    public string CreateUid { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>        
    public long? ModifyTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>        
    public string ModifyUid { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 配送开始时间
    /// </summary>        
    public string SelStartTime { get; set; }

    /// <summary>
    /// 配送结束时间
    /// </summary>        
    public string SelEndTime { get; set; }

    /// <summary>
    /// 同城配送开始时间
    /// </summary>        
    public string CityStartTime { get; set; }

    /// <summary>
    /// 同城配送结束时间
    /// </summary>        
    public string CityEndTime { get; set; }
}
