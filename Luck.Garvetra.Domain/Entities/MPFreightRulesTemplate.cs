namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     小程序运费规则模板表
/// </summary>
public class MPFreightRulesTemplate : GarvetraEntityBase
{
    /// <summary>
    /// 模板名称
    /// </summary>        
    public string TemplateName { get; set; }

    /// <summary>
    /// JSON配送范围
    /// </summary>        
    public string ServiceArea { get; set; }
}
