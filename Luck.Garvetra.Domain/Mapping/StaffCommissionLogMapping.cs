/*
 * Maps StaffCommissionLog onto table tbl_staff_commission_log, with the Id property as the primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class StaffCommissionLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.StaffCommissionLog>
    {
        public StaffCommissionLogMapping()
        {
            ToTable("tbl_staff_commission_log");
            HasKey(l => l.Id);
        }
    }
}
