namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     加油订单
/// </summary>
public class OilsOrder : GarvetraRevokeEntityBase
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
    /// 活动编号
    /// </summary>        
    public string OilsID { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string GoodsCode { get; set; }

    /// <summary>
    /// 商品名称
    /// </summary>        
    public string GoodsName { get; set; }

    /// <summary>
    /// 总加油升数(数量)
    /// </summary>        
    public decimal TotalNum { get; set; }

    /// <summary>
    /// 价格
    /// </summary>        
    public decimal Price { get; set; }

    /// <summary>
    /// 总金额（优惠前加油总金额）
    /// </summary>        
    public decimal TotalMoney { get; set; }

    /// <summary>
    /// 优惠金额
    /// </summary>        
    public decimal DiscountMoney { get; set; }

    /// <summary>
    /// 积分
    /// </summary>        
    public decimal TotalPoint { get; set; }

    /// <summary>
    /// 加油机ID
    /// </summary>        
    public string OilGunID { get; set; }

    /// <summary>
    /// 油枪编号
    /// </summary>        
    public string OilGunNum { get; set; }

    /// <summary>
    /// 备注
    /// </summary>        
    public string Remark { get; set; }

    /// <summary>
    /// 撤单备注
    /// </summary>        
    public string RevokeRemark { get; set; }

    /// <summary>
    /// 订单来源
    /// </summary>        
    public int Source { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }
   /// <summary>
   /// 优惠活动金额
   /// </summary>
   public decimal ActivityAmount { get; set; }
   /// <summary>
   /// 优惠券金额
   /// </summary>
   public decimal CouponAmount { get; set; }

   /// <summary>
   /// 原本单价金额。
   /// </summary>
   public decimal CurrentMoney { get; set; }

   /// <summary>
   /// 累计积分
   /// </summary>
   public decimal CurrentPoint { get; set; }
   /// <summary>
   /// 零售金额
   /// </summary>
   public decimal ZeroAmount { get; set; }
   /// <summary>
   /// 油品特惠
   /// </summary>
   public decimal SingleAmount { get; set; }


}
