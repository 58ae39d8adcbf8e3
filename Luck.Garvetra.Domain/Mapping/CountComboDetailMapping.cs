/*
 * Maps the CountComboDetail entity to table tbl_count_combo_detail, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CountComboDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CountComboDetail>
    {
        public CountComboDetailMapping()
        {
            ToTable("tbl_count_combo_detail");
            HasKey(l => l.Id);
        }
    }
}
