/*
 * Maps the MarketingGame entity to table tbl_marketing_game, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGameMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGame>
    {
        public MarketingGameMapping()
        {
            ToTable("tbl_marketing_game");
            HasKey(l => l.Id);
        }
    }
}
