/*
 * Maps MpSignContinuityLog to table mp_sign_continuitylog, whose name joins continuity and log
 * without an underscore; Id is the key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpSignContinuityLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpSignContinuityLog>
    {
        public MpSignContinuityLogMapping()
        {
            ToTable("mp_sign_continuitylog");
            HasKey(l => l.Id);
        }
    }
}
