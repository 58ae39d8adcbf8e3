/*
 * Maps the ConponInfo entity to the shorter table name tbl_conpon, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ConponInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ConponInfo>
    {
        public ConponInfoMapping()
        {
            ToTable("tbl_conpon");
            HasKey(l => l.Id);
        }
    }
}
