/*
 * Maps OrderviceAndroid to tbl_ordervice_android, keyed by Id; no column is marked required or
 * length-limited.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderviceAndroidMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderviceAndroid>
    {
        public OrderviceAndroidMapping()
        {
            ToTable("tbl_ordervice_android");
            HasKey(l => l.Id);
        }
    }
}
