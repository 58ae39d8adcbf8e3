namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小票设置
/// </summary>
public class MpPrintSetting
{
    /// <summary>
    /// 主键
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 是否开启小票打印，1:开启
    /// </summary>        
    public int IsOpenPrint { get; set; }

    /// <summary>
    /// 打印名称
    /// </summary>        
    public string PrintName { get; set; }

    /// <summary>
    /// 设备码
    /// </summary>        
    public string DeviceCode { get; set; }

    /// <summary>
    /// 打印份数
    /// </summary>        
    public int PrintNum { get; set; }

    /// <summary>
    /// 打印间隔
    /// </summary>        
    public int PrintPassSec { get; set; }

    /// <summary>
    /// 行间距
    /// </summary>        
    public int RowNum { get; set; }

    /// <summary>
    /// 是否切纸，1:是
    /// </summary>        
    public int IsCutKnife { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }
}
