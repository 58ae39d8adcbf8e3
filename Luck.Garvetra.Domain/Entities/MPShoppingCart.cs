namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序云商城购物车
/// </summary>
public class MPShoppingCart
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 规格编号
    /// </summary>        
    public string SpecsID { get; set; }

    /// <summary>
    /// 商品数量
    /// </summary>        
    public int Number { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
