/*
 * Maps OilsPriceChangeLog to tbl_oils_pricechange_log, keyed by Id, with CompID required; no other
 * column rules are set.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsPriceChangeLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsPriceChangeLog>
    {
        public OilsPriceChangeLogMapping()
        {
            ToTable("tbl_oils_pricechange_log");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
