/*
 * Maps OilsPriceChangeRules to tbl_oils_pricechange_rules with Id as primary key and CompID as a
 * required column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsPriceChangeRulesMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsPriceChangeRules>
    {
        public OilsPriceChangeRulesMapping()
        {
            ToTable("tbl_oils_pricechange_rules");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
