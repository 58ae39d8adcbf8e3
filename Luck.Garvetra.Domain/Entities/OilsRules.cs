using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     油品自助设置
/// </summary>
public class OilsRules : EntityBase<string>
{
    /// <summary>
    /// 公司标识
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 门店编号
    /// </summary>        
    public string ShopID { get; set; }
}
