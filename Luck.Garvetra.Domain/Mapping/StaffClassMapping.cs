/*
 * Maps StaffClass to table tbl_staff_class and declares Id as its primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class StaffClassMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.StaffClass>
    {
        public StaffClassMapping()
        {
            ToTable("tbl_staff_class");
            HasKey(l => l.Id);
        }
    }
}
