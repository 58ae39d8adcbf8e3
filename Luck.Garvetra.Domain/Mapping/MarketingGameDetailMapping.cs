/*
 * Maps the MarketingGameDetail entity to table tbl_marketing_game_detail, using its Id property as
 * the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MarketingGameDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MarketingGameDetail>
    {
        public MarketingGameDetailMapping()
        {
            ToTable("tbl_marketing_game_detail");
            HasKey(l => l.Id);
        }
    }
}
