namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序商城营销拼团设置表
/// </summary>
public class MpGroupBuyingSetting : GarvetraEntityBase
{
    /// <summary>
    /// 活动名称
    /// </summary>        
    public string ActivityName { get; set; }

    /// <summary>
    /// 活动图片
    /// </summary>        
    public string ActivityImage { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 规格编号
    /// </summary>        
    public string SpecsID { get; set; }

    /// <summary>
    /// 商品价格
    /// </summary>        
    public decimal GoodsPrice { get; set; }

    /// <summary>
    /// 拼团价格
    /// </summary>        
    public decimal Price { get; set; }

    /// <summary>
    /// 单次购买数量
    /// </summary>        
    public int BuyNumber { get; set; }

    /// <summary>
    /// 成团人数
    /// </summary>        
    public int GroupNumber { get; set; }

    /// <summary>
    /// 成团组数
    /// </summary>        
    public int TotalGroupNumber { get; set; }

    /// <summary>
    /// 拼团有效时间（时）
    /// </summary>        
    public decimal GroupEffectiveTime { get; set; }

    /// <summary>
    /// 消费有效期开始时间
    /// </summary>        
    public long GroupStartTime { get; set; }

    /// <summary>
    /// 消费有效期结束时间
    /// </summary>        
    public long GroupEndTime { get; set; }

    /// <summary>
    /// 最晚发货时间（日）
    /// </summary>        
    public int? LatestDeliveryTime { get; set; }

    /// <summary>
    /// 核销开始时间
    /// </summary>        
    public long? WriteOffStartTime { get; set; }

    /// <summary>
    /// 核销结束时间
    /// </summary>        
    public long? WriteOffEndTime { get; set; }

    /// <summary>
    /// 是否机器人成团 0 否 1 是
    /// </summary>        
    public byte IsAssemble { get; set; }

    /// <summary>
    /// 是否模拟拼团 0 否 1 是
    /// </summary>        
    public byte IsSimulation { get; set; }

    /// <summary>
    /// 状态 0 关闭 1 开启
    /// </summary>        
    public int State { get; set; }

    /// <summary>
    /// 是否快递配送 0 否 1 是（前端选）
    /// </summary>        
    public byte ExpressDelivery { get; set; }

    /// <summary>
    /// 是否同城配送 0 否 1 是（前端选）
    /// </summary>        
    public byte CityDelivery { get; set; }

    /// <summary>
    /// 是否自提 0 否 1 是（前端选）
    /// </summary>        
    public byte SelfTaking { get; set; }

    /// <summary>
    /// 备注
    /// </summary>        
    public string Remark { get; set; }
}
