/*
 * Maps the ChowlineOrder entity to table tbl_chowline_order, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ChowlineOrderMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ChowlineOrder>
    {
        public ChowlineOrderMapping()
        {
            ToTable("tbl_chowline_order");
            HasKey(l => l.Id);
        }
    }
}
