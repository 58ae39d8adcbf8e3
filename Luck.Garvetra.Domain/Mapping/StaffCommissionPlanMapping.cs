/*
 * Maps StaffCommissionPlan onto table tbl_staff_commission_plan, with the Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class StaffCommissionPlanMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.StaffCommissionPlan>
    {
        public StaffCommissionPlanMapping()
        {
            ToTable("tbl_staff_commission_plan");
            HasKey(l => l.Id);
        }
    }
}
