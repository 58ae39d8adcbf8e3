namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     积分余额日志
/// </summary>
public class PointLog : GarvetraCreateEntityBase
{
    /// <summary>
    /// 单据编号
    /// </summary>        
    public string BillCode { get; set; }

    /// <summary>
    /// 会员编号
    /// </summary>        
    public string MemID { get; set; }

    /// <summary>
    /// 起始数量
    /// </summary>        
    public decimal StartPoint { get; set; }

    /// <summary>
    /// 变动数量
    /// </summary>        
    public decimal ChangePoint { get; set; }

    /// <summary>
    /// 结存数量
    /// </summary>        
    public decimal EndPoint { get; set; }

    /// <summary>
    /// 变动类型
    /// </summary>        
    public int PointType { get; set; }

    /// <summary>
    /// 变动备注
    /// </summary>        
    public string ChangeInfo { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }
}
