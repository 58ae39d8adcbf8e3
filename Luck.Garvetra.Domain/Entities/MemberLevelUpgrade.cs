using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     会员升级条件
/// </summary>
public class MemberLevelUpgrade : GarvetraCreateEntityBase, IModifyAudited, IHasModifyTime
{
    /// <summary>
    /// 会员等级
    /// </summary>        
    public string LevelID { get; set; }

    /// <summary>
    /// 升级到会员级别
    /// </summary>        
    public string UpLevelID { get; set; }

    /// <summary>
    /// 累计积分条件是否开启
    /// </summary>        
    public int IsPoint { get; set; }

    /// <summary>
    /// 累计消费条件是否开启
    /// </summary>        
    public int IsTotalPay { get; set; }

    /// <summary>
    /// 累计购买商品数量条件是否开启
    /// </summary>        
    public int IsTotalBuy { get; set; }

    /// <summary>
    /// 累计积分条件是否开启
    /// </summary>        
    public int IsTotalPoint { get; set; }

    /// <summary>
    /// 累计积分
    /// </summary>        
    public decimal PointValue { get; set; }

    /// <summary>
    /// 累计消费额
    /// </summary>        
    public decimal TotalPayValue { get; set; }

    /// <summary>
    /// 累计购买数量
    /// </summary>        
    public decimal TotalBuyValue { get; set; }

    /// <summary>
    /// 累计获取积分
    /// </summary>        
    public decimal TotalPointValue { get; set; }

    /// <summary>
    /// 是否开启自动降级
    /// </summary>        
    public int IsAutoDown { get; set; }

    /// <summary>
    /// 降级是否同时满足(0=或 1=且)
    /// </summary>        
    public int IsConditionAnd { get; set; }

    /// <summary>
    /// Null ModifyTime means the rule has not been modified since creation; IModifyAudited and
    /// IHasModifyTime expect these two members.
    /// </summary>
    public long? ModifyTime { get; set; }
    public string  ModifyUid { get; set; }
}
