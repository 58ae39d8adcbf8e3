/*
 * Maps the DeductionRuleSet entity to table tbl_deduction_rule_set, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class DeductionRuleSetMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.DeductionRuleSet>
    {
        public DeductionRuleSetMapping()
        {
            ToTable("tbl_deduction_rule_set");
            HasKey(l => l.Id);
        }
    }
}
