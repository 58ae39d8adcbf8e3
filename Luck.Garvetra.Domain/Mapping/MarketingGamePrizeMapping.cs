/*
 * Maps the MarketingGamePrize entity to table tbl_marketing_gameprize, written without an
 * underscore, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGamePrizeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGamePrize>
    {
        public MarketingGamePrizeMapping()
        {
            ToTable("tbl_marketing_gameprize");
            HasKey(l => l.Id);
        }
    }
}
