namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序收件地址表
/// </summary>
public class MPConsigneeAddress
{
    /// <summary>
    /// 编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 收件人姓名
    /// </summary>        
    public string Name { get; set; }

    /// <summary>
    /// 手机号码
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
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 是否默认地址
    /// </summary>        
    public int IsDefault { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 地区编码
    /// </summary>        
    public string AreaCode { get; set; }

    /// <summary>
    /// 经度
    /// </summary>        
    public decimal Lng { get; set; }

    /// <summary>
    /// 维度
    /// </summary>        
    public decimal Lat { get; set; }
}
