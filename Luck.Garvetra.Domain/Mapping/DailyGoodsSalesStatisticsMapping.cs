/*
 * Entity Framework configuration mapping DailyGoodsSalesStatistics to table
 * tbl_daily_goods_sales_statistics, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class DailyGoodsSalesStatisticsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.DailyGoodsSalesStatistics>
    {
        public DailyGoodsSalesStatisticsMapping()
        {
            ToTable("tbl_daily_goods_sales_statistics");
            HasKey(l => l.Id);
        }
    }
}
