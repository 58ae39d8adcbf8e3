/*
 * Maps the MpOrderNotice entity onto table mp_order_notice and makes Id its only primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpOrderNoticeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpOrderNotice>
    {
        public MpOrderNoticeMapping()
        {
            ToTable("mp_order_notice");
            HasKey(l => l.Id);
        }
    }
}
