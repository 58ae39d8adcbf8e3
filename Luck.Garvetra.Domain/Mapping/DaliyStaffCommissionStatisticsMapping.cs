/*
 * Entity Framework configuration mapping DaliyStaffCommissionStatistics to table
 * tbl_daliy_staff_commission_statistics, with its Id property as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class DaliyStaffCommissionStatisticsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.DaliyStaffCommissionStatistics>
    {
        public DaliyStaffCommissionStatisticsMapping()
        {
            ToTable("tbl_daliy_staff_commission_statistics");
            HasKey(l => l.Id);
        }
    }
}
