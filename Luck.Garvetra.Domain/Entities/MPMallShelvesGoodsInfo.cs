namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序上架商品图片
/// </summary>
public class MPMallShelvesGoodsInfo
{
    /// <summary>
    /// 编号
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 图片1
    /// </summary>        
    public string GoodImage1 { get; set; }

    /// <summary>
    /// 图片2
    /// </summary>        
    public string GoodImage2 { get; set; }

    /// <summary>
    /// 图片3
    /// </summary>        
    public string GoodImage3 { get; set; }

    /// <summary>
    /// 图片4
    /// </summary>        
    public string GoodImage4 { get; set; }

    /// <summary>
    /// 图片5
    /// </summary>        
    public string GoodImage5 { get; set; }

    /// <summary>
    /// 详情1
    /// </summary>        
    public string DetailImage1 { get; set; }

    /// <summary>
    /// 详情2
    /// </summary>        
    public string DetailImage2 { get; set; }

    /// <summary>
    /// 详情3
    /// </summary>        
    public string DetailImage3 { get; set; }

    /// <summary>
    /// 详情4
    /// </summary>        
    public string DetailImage4 { get; set; }

    /// <summary>
    /// 详情5
    /// </summary>        
    public string DetailImage5 { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>        
    public string CreateUid { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long? CreateTime { get; set; }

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
    /// 门店标识
    /// </summary>        
    public string ShopId { get; set; }
}
