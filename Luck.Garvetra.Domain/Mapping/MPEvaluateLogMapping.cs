/*
 * Maps the MPEvaluateLog entity to table mp_evaluate_log, using its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPEvaluateLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPEvaluateLog>
    {
        public MPEvaluateLogMapping()
        {
            ToTable("mp_evaluate_log");
            HasKey(l => l.Id);
        }
    }
}
