/*
 * Maps ConsumerDetail to tbl_consumer_detail, keyed by Id, and marks CompID required so Entity
 * Framework treats its column as non-nullable.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ConsumerDetailMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ConsumerDetail>
    {
        #region 构造函数
        public ConsumerDetailMapping()
        {
            ToTable("tbl_consumer_detail");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
        #endregion
    }
}
