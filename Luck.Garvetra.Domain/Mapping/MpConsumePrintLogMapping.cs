/*
 * Maps MpConsumePrintLog to tbl_MpConsume_printlog with Id as key; CompID is configured as
 * required, so its column is non-nullable.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpConsumePrintLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpConsumePrintLog>
    {
        #region 构造函数
        public MpConsumePrintLogMapping()
        {
            ToTable("tbl_MpConsume_printlog");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
