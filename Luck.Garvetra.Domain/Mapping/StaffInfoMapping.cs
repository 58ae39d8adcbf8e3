/*
 * Maps StaffInfo to table tbl_staff, without the Info suffix, keyed by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class StaffInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.StaffInfo>
    {
        public StaffInfoMapping()
        {
            ToTable("tbl_staff");
            HasKey(l => l.Id);
        }
    }
}
