/*
 * Maps the HaveReadNotice entity to table tbl_have_read_notice, using its Id property as primary
 * key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class HaveReadNoticeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.HaveReadNotice>
    {
        public HaveReadNoticeMapping()
        {
            ToTable("tbl_have_read_notice");
            HasKey(l => l.Id);
        }
    }
}
