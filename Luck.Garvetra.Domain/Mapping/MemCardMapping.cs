/*
 * Maps the MemCard entity to table tbl_member_card, keyed by its Id property.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemCardMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemCard>
    {
        public MemCardMapping()
        {
            ToTable("tbl_member_card");
            HasKey(l => l.Id);
        }
    }
}
