namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序商城收货方式表
/// </summary>
public class MPMallOrderReceivingWay
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 订单编号
    /// </summary>        
    public string OrderID { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>        
    public string BillCode { get; set; }

    /// <summary>
    /// 收货人姓名
    /// </summary>        
    public string Name { get; set; }

    /// <summary>
    /// 收货人手机号
    /// </summary>        
    public string Mobile { get; set; }

    /// <summary>
    /// 省
    /// </summary>        
    public string Province { get; set; }

    /// <summary>
    /// 市
    /// </summary>        
    public string City { get; set; }

    /// <summary>
    /// 区
    /// </summary>        
    public string Area { get; set; }

    /// <summary>
    /// 详细地址
    /// </summary>        
    public string Address { get; set; }

    /// <summary>
    /// 配送方式 0自提 1快递 2同城配送
    /// </summary>        
    public int LogisticsWay { get; set; }

    /// <summary>
    /// 快递单号
    /// </summary>        
    public string ExpressNo { get; set; }

    /// <summary>
    /// 快递名称
    /// </summary>        
    public string ExpressName { get; set; }

    /// <summary>
    /// 快递公司编号
    /// </summary>        
    public string ExpressCode { get; set; }

    /// <summary>
    /// 发货时间
    /// </summary>        
    public long ConsignorTime { get; set; }

    /// <summary>
    /// 配送时间
    /// </summary>        
    public long DeliveryTime { get; set; }

    /// <summary>
    /// 配送人员
    /// </summary>        
    public string DeliveryName { get; set; }

    /// <summary>
    /// 催单次数
    /// </summary>        
    public int RemindCount { get; set; }

    /// <summary>
    /// 催单时间
    /// </summary>        
    public long RemindTime { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 同城配送开始时间
    /// </summary>        
    public long CityExpressStartTime { get; set; }

    /// <summary>
    /// 同城配送结束时间
    /// </summary>        
    public long CityExpressEndTime { get; set; }

    /// <summary>
    /// 核销时间
    /// </summary>        
    public long WriteOffStartTime { get; set; }

    /// <summary>
    /// 核销结束时间
    /// </summary>        
    public long WriteOffEndTime { get; set; }

    /// <summary>
    /// 经度
    /// </summary>        
    public decimal Lng { get; set; }

    /// <summary>
    /// 纬度
    /// </summary>        
    public decimal Lat { get; set; }

    /// <summary>
    /// 地区编码
    /// </summary>        
    public string AreaCode { get; set; }

    /// <summary>
    /// 配送单号
    /// </summary>        
    public string DeliveryCode { get; set; }
}
