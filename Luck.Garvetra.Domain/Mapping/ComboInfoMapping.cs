/*
 * Maps the ComboInfo entity to the shorter table name tbl_combo, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ComboInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ComboInfo>
    {
        public ComboInfoMapping()
        {
            ToTable("tbl_combo");
            HasKey(l => l.Id);
        }
    }
}
