using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     油品变价规则
/// </summary>
public class OilsPriceChangeRules
{
    /// <summary>
    /// 变价规则ID
    /// </summary>        
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public long Id { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>        
    public string OilGoodID { get; set; }

    /// <summary>
    /// 规则类型：1、时间；2、星期；3、月份；
    /// </summary>        
    public int RulesType { get; set; }

    /// <summary>
    /// 时间类型：1、固定时间；2、历史营业时间；
    /// </summary>        
    public int TimeType { get; set; }

    /// <summary>
    /// 起始日期
    /// </summary>        
    public long StartTime { get; set; }

    /// <summary>
    /// 结束日期
    /// </summary>        
    public long EndTime { get; set; }

    /// <summary>
    /// 星期几/几号
    /// </summary>        
    public string WeekOrMonth { get; set; }

    /// <summary>
    /// 变价时间
    /// </summary>        
    public long PriceChangeTime { get; set; }

    /// <summary>
    /// 价格
    /// </summary>        
    public decimal OilsSpecial { get; set; }

    /// <summary>
    /// 是否可以参与优惠活动
    /// </summary>        
    public int IsEnjoyDiscount { get; set; }

    /// <summary>
    /// 是否可以参与优惠活动
    /// </summary>        
    public int IsEnjoyActivity { get; set; }

    /// <summary>
    /// 是否可以参与优惠卷
    /// </summary>        
    public int IsEnjoyCoupon { get; set; }

    /// <summary>
    /// 是否已使用
    /// </summary>        
    public int IsUsed { get; set; }

    /// <summary>
    /// 是否已删除
    /// </summary>        
    public int IsDelete { get; set; }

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
    /// 删除时间
    /// </summary>        
    public long? DeleteTime { get; set; }

    /// <summary>
    /// 删除人
    /// </summary>        
    public string DeleteUid { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
