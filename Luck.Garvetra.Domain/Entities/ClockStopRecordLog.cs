using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     启停钟操作记录
/// </summary>
public class ClockStopRecordLog
{
    /// <summary>
    /// 启停钟操作日志id
    /// </summary>        
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public long Id { get; set; }

    /// <summary>
    /// 工单商品计费id
    /// </summary>        
    public string GoodsTimeDetailID { get; set; }

    /// <summary>
    /// 启停钟开始时间
    /// </summary>        
    public long StartTime { get; set; }

    /// <summary>
    /// 启停钟结束时间
    /// </summary>        
    public long EndTime { get; set; }

    /// <summary>
    /// 商品价格
    /// </summary>        
    public decimal Price { get; set; }

    /// <summary>
    /// 计费总价,正常价格
    /// </summary>        
    public decimal TotalPrice { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 工单id
    /// </summary>        
    public string OrderID { get; set; }

    /// <summary>
    /// 门店Id
    /// </summary>        
    public string ShopID { get; set; }

    /// <summary>
    /// 技师Id
    /// </summary>        
    public string MasterID { get; set; }

    /// <summary>
    /// 停钟时长(分钟)
    /// </summary>        
    public int ClockStopDuration { get; set; }

    /// <summary>
    /// 是否超预计停钟时间 0 不超时，1 超时
    /// </summary>        
    public int IsOverdue { get; set; }

    /// <summary>
    /// 是否超过预计时间自动恢复：0 否 1是
    /// </summary>        
    public int IsAutoRecovery { get; set; }

    /// <summary>
    /// 商品id
    /// </summary>        
    public string GoodsID { get; set; }

    /// <summary>
    /// 房间id
    /// </summary>        
    public string RoomID { get; set; }
}
