/*
 * Maps SigninPlaceMember onto table tbl_signin_place_member, with Id set as the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SigninPlaceMemberMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SigninPlaceMember>
    {
        public SigninPlaceMemberMapping()
        {
            ToTable("tbl_signin_place_member");
            HasKey(l => l.Id);
        }
    }
}
