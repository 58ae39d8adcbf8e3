/*
 * Entity Framework configuration mapping DailyStatementStatistics to table
 * tbl_daily_statement_statistics, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class DailyStatementStatisticsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.DailyStatementStatistics>
    {
        public DailyStatementStatisticsMapping()
        {
            ToTable("tbl_daily_statement_statistics");
            HasKey(l => l.Id);
        }
    }
}
