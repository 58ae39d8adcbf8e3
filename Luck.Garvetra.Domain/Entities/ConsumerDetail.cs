using Luck.Common.Core;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
/// Mapped to tbl_consumer_detail by the Table attribute. Required and StringLength(50) cap the IDs
/// and bill code at 50 characters, and validation rejects nulls.
/// </summary>
[Table("tbl_consumer_detail")]
public class ConsumerDetail : EntityBase<string>
{
    /// <summary>
    /// 会员编号
    /// </summary>
    [Required]
    [StringLength(50)]
    public string MemID { get; set; }
    /// <summary>
    /// 企业id
    /// </summary>
    [Required]
    [StringLength(50)]
    public string YId { get; set; }
    /// <summary>
    /// 账户类型
    /// </summary>
    [Required]
    public int AccountType { get; set; }

    /// <summary>
    /// 金额
    /// </summary>
    [Required]
    public decimal DiscountMoney { get; set; }

    /// <summary>
    /// 消费门店
    /// </summary>
    [Required]
    [StringLength(50)]
    public string ConsumeShopId { get; set; }
    /// <summary>
    /// 单据编码
    /// </summary>
    [Required]
    [StringLength(50)]
    public string BillCode { get; set; }

    /// <summary>
    /// 消费时间
    /// </summary>
    [Required]
    public long CreateTime { get; set; }

    /// <summary>
    /// 公司ID
    /// </summary>
    [Required]
    public int CompID { get; set; }
}
