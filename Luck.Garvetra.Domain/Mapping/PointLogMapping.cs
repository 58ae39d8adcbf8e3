/*
 * Maps PointLog to table tbl_member_point_log, a name with a member segment the class lacks; Id is
 * the key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class PointLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.PointLog>
    {
        public PointLogMapping()
        {
            ToTable("tbl_member_point_log");
            HasKey(l => l.Id);
        }
    }
}
