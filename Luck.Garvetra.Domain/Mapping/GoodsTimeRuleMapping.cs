/*
 * Maps the GoodsTimeRule entity to table tbl_goods_time_rule, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class GoodsTimeRuleMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.GoodsTimeRule>
    {
        public GoodsTimeRuleMapping()
        {
            ToTable("tbl_goods_time_rule");
            HasKey(l => l.Id);
        }
    }
}
