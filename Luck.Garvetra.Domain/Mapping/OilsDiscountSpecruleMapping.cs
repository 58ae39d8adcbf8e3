/*
 * Maps OilsDiscountSpecrule to table tbl_oils_discount_specrule, keyed by Id, so Entity Framework
 * tracks and updates rows through that value.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OilsDiscountSpecruleMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OilsDiscountSpecrule>
    {
        public OilsDiscountSpecruleMapping()
        {
            ToTable("tbl_oils_discount_specrule");
            HasKey(l => l.Id);
        }
    }
}
