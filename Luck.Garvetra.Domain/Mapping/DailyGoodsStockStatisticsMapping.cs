/*
 * Entity Framework configuration mapping DailyGoodsStockStatistics to table
 * tbl_daily_goods_stock_statistics, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class DailyGoodsStockStatisticsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.DailyGoodsStockStatistics>
    {
        public DailyGoodsStockStatisticsMapping()
        {
            ToTable("tbl_daily_goods_stock_statistics");
            HasKey(l => l.Id);
        }
    }
}
