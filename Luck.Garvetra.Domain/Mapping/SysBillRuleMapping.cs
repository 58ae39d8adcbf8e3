/*
 * Maps SysBillRule to table sys_bill_rule, which uses the sys_ prefix instead of tbl_, keyed by
 * Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SysBillRuleMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SysBillRule>
    {
        public SysBillRuleMapping()
        {
            ToTable("sys_bill_rule");
            HasKey(l => l.Id);
        }
    }
}
