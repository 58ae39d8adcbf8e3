/*
 * Maps the MarketingGameLog entity to table tbl_marketing_game_log, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGameLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGameLog>
    {
        public MarketingGameLogMapping()
        {
            ToTable("tbl_marketing_game_log");
            HasKey(l => l.Id);
        }
    }
}
