/*
 * Maps the MemberLevel entity to table tbl_member_level, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberLevelMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberLevel>
    {
        public MemberLevelMapping()
        {
            ToTable("tbl_member_level");
            HasKey(l => l.Id);
        }
    }
}
