/*
 * Maps MpSignLog entities to rows of table mp_sign_log, identified by the Id primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpSignLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpSignLog>
    {
        public MpSignLogMapping()
        {
            ToTable("mp_sign_log");
            HasKey(l => l.Id);
        }
    }
}
