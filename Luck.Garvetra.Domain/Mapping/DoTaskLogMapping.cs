/*
 * Maps the DoTaskLog entity to table tbl_do_task_log, with its Id property as primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class DoTaskLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.DoTaskLog>
    {
        public DoTaskLogMapping()
        {
            ToTable("tbl_do_task_log");
            HasKey(l => l.Id);
        }
    }
}
