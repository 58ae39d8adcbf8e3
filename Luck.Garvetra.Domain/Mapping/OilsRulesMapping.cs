/*
 * Maps OilsRules to tbl_oils_rules, keyed by Id, with CompID required.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsRulesMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsRules>
    {
        public OilsRulesMapping()
        {
            ToTable("tbl_oils_rules");
            HasKey(l => l.Id);
            // ShopID is limited to 50 characters and cannot be null.
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
    }
}
