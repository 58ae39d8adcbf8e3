/*
 * Defines freight template shapes: a full template, an Id and name pair for binding, and a payment
 * view that adds UniformTemplateFee as a decimal and leaves out CreateTime.
 */
using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    public class WxFreightRulesTemplateDto
    {
        public string Id { get; set; }
        public string TemplateName { get; set; }
        public int FreightTemplate { get; set; }
        public string ServiceArea { get; set; }
        public long CreateTime { get; set; }
    }

    public class WxFreightRulesTemplateBindDto
    {
        public string Id { get; set; }
        public string TemplateName { get; set; }
    }

    public class WxFreightRulesTemplatePayDto
    {
        public string Id { get; set; }
        public string TemplateName { get; set; }
        public int FreightTemplate { get; set; }
        public string ServiceArea { get; set; }
        public decimal UniformTemplateFee { get; set; }
    }
}
