namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序上架商品信息
/// </summary>
public class MPMallShelvesGoods
{
    /// <summary>
    /// 编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 上架状态 2审核 1上架 0删除
    /// </summary>        
    public int ShelvesStatus { get; set; }

    /// <summary>
    /// 运费模板
    /// </summary>        
    public int FreightTemplate { get; set; }

    /// <summary>
    /// 固定运费
    /// </summary>        
    public decimal FixedFreight { get; set; }

    /// <summary>
    /// 运费模板编号
    /// </summary>        
    public string FreightTemplateID { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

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
}
