using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序商城营业时间
/// </summary>
public class MPMallBusinessHours
{
    /// <summary>
    /// 主键编号
    /// </summary>        
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public long Id { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>        
    public string BusinessValidDate { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>        
    public string BusinessStartTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>        
    public string BusinessEndTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>        
    public string CreateUid { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>        
    public long? ModifyTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>        
    public string ModifyUid { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }

    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }
}
