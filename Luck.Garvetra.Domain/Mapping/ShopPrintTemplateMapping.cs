/*
 * Maps ShopPrintTemplate onto table tbl_shop_print_template; Entity Framework identifies each
 * template row by Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ShopPrintTemplateMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ShopPrintTemplate>
    {
        public ShopPrintTemplateMapping()
        {
            ToTable("tbl_shop_print_template");
            HasKey(l => l.Id);
        }
    }
}
