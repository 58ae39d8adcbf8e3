/*
 * Maps TablesInfo to table tbl_tables_info and uses Id as its primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class TablesInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.TablesInfo>
    {
        public TablesInfoMapping()
        {
            ToTable("tbl_tables_info");
            HasKey(l => l.Id);
        }
    }
}
