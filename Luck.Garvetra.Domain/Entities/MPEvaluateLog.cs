namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序评价记录
/// </summary>
public class MPEvaluateLog
{
    /// <summary>
    /// 标识
    /// </summary>        
    public string Id { get; set; }

    /// <summary>
    /// 单据编号
    /// </summary>        
    public string BillCode { get; set; }

    /// <summary>
    /// 评价内容
    /// </summary>        
    public string Content { get; set; }

    /// <summary>
    /// 整体评分 两星/三星/四星/五星
    /// </summary>        
    public int OverallScore { get; set; }

    /// <summary>
    /// 服务态度 两星/三星/四星/五星
    /// </summary>        
    public int ServiceAttitude { get; set; }

    /// <summary>
    /// 物流服务 两星/三星/四星/五星
    /// </summary>        
    public int LogisticsService { get; set; }

    /// <summary>
    /// 微信ID
    /// </summary>        
    public string OpenID { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 评价商品编号
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 评价图片
    /// </summary>        
    public string EvaluateImgs { get; set; }

    /// <summary>
    /// 状态
    /// </summary>        
    public int State { get; set; }
}
