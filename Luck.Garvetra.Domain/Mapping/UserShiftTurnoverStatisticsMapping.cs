/*
 * Maps UserShiftTurnoverStatistics to table user_shift_turnover_statistics, which has neither the
 * tbl_ nor the sys_ prefix, with Id as key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class UserShiftTurnoverStatisticsMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.UserShiftTurnoverStatistics>
    {
        public UserShiftTurnoverStatisticsMapping()
        {
            ToTable("user_shift_turnover_statistics");
            HasKey(l => l.Id);
        }
    }
}
