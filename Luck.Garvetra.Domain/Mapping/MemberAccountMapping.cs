/*
 * Maps the MemberAccount entity to table tbl_member_account, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MemberAccountMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MemberAccount>
    {
        public MemberAccountMapping()
        {
            ToTable("tbl_member_account");
            HasKey(l => l.Id);
        }
    }
}
