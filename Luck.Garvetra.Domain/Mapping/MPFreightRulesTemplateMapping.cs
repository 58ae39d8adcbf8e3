/*
 * Entity Framework configuration mapping MPFreightRulesTemplate to table
 * mp_freight_rules_template, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPFreightRulesTemplateMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPFreightRulesTemplate>
    {
        public MPFreightRulesTemplateMapping()
        {
            ToTable("mp_freight_rules_template");
            HasKey(l => l.Id);
        }
    }
}
