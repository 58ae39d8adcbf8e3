/*
 * Maps the CountComboInfo entity to table tbl_count_combo, dropping the Info suffix, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CountComboInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CountComboInfo>
    {
        public CountComboInfoMapping()
        {
            ToTable("tbl_count_combo");
            HasKey(l => l.Id);
        }
    }
}
