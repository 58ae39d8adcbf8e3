/*
 * Maps the OilsDiscount entity onto table tbl_oils_discount and declares Id as its primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsDiscountMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsDiscount>
    {
        public OilsDiscountMapping()
        {
            ToTable("tbl_oils_discount");
            HasKey(l => l.Id);
        }
    }
}
