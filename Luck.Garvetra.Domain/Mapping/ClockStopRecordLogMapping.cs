/*
 * Maps ClockStopRecordLog to tbl_clockstoprecordlog, requiring ShopID and CompID.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ClockStopRecordLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ClockStopRecordLog>
    {
        #region 构造函数

        public ClockStopRecordLogMapping()
        {
            ToTable("tbl_clockstoprecordlog");
            // Id alone is not the key: rows sharing an Id stay distinct if their CreateTime
            // differs.
            HasKey(l => new {l.Id, l.CreateTime});
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
