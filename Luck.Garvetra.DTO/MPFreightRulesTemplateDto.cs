/*
 * Holds one freight template: its id, its name, and its service area as a single string.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 运费规则
    /// </summary>
    public class MPFreightRulesTemplateDto
    {
        public string Id { get; set; }
        public string TemplateName { get; set; }
        public string ServiceArea { get; set; }
    }
}
