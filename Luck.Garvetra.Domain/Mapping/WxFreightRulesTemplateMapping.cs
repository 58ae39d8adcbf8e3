/*
 * Maps WxFreightRulesTemplate to wx_freight_rules_template, keyed on Id. CompID is the only
 * property configured, as required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxFreightRulesTemplateMapping : EntityTypeConfiguration<WxFreightRulesTemplate>
    {

        public WxFreightRulesTemplateMapping()
        {
            this.ToTable("wx_freight_rules_template");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
