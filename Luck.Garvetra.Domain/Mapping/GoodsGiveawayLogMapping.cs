/*
 * Maps the GoodsGiveawayLog entity to table tbl_goods_giveaway_log, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsGiveawayLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsGiveawayLog>
    {
        public GoodsGiveawayLogMapping()
        {
            ToTable("tbl_goods_giveaway_log");
            HasKey(l => l.Id);
        }
    }
}
