/*
 * Maps the CustomPaymentType entity to table tbl_custom_payment_type, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class CustomPaymentTypeMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.CustomPaymentType>
    {
        public CustomPaymentTypeMapping()
        {
            ToTable("tbl_custom_payment_type");
            HasKey(l => l.Id);
        }
    }
}
