/*
 * Maps the ChowlineConfig entity to table tbl_chowline_config, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ChowlineConfigMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ChowlineConfig>
    {
        public ChowlineConfigMapping()
        {
            ToTable("tbl_chowline_config");
            HasKey(l => l.Id);
        }
    }
}
