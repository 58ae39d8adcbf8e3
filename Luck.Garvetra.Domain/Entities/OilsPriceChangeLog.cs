using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     油品变价日志
/// </summary>
public class OilsPriceChangeLog
{
    /// <summary>
    /// 变价日志ID
    /// </summary>        
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public long Id { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string OilGoodID { get; set; }

    /// <summary>
    /// 变价方案
    /// </summary>        
    public long RulesID { get; set; }

    /// <summary>
    /// 变价类型：0、起始；1、方案；2、取消；
    /// </summary>        
    public int ChangeType { get; set; }

    /// <summary>
    /// 起始价格
    /// </summary>        
    public decimal StartMoney { get; set; }

    /// <summary>
    /// 变动价格
    /// </summary>        
    public decimal EndMoney { get; set; }

    /// <summary>
    /// 变动人
    /// </summary>        
    public string CreateUid { get; set; }

    /// <summary>
    /// 变动备注
    /// </summary>        
    public string Remark { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
