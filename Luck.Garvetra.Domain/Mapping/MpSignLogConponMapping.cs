/*
 * Maps the MpSignLogConpon entity onto table mp_sign_log_conpon and uses Id as its primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpSignLogConponMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpSignLogConpon>
    {
        public MpSignLogConponMapping()
        {
            ToTable("mp_sign_log_conpon");
            HasKey(l => l.Id);
        }
    }
}
