/*
 * Maps the MpNotice entity onto table mp_notice, with Id as its single primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpNoticeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpNotice>
    {
        public MpNoticeMapping()
        {
            ToTable("mp_notice");
            HasKey(l => l.Id);
        }
    }
}
