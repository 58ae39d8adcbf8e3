/*
 * Maps OrderTaskQueue to tbl_order_task_queue, using Id as primary key and marking CompID as
 * required.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class OrderTaskQueueMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.OrderTaskQueue>
    {
        public OrderTaskQueueMapping()
        {
            ToTable("tbl_order_task_queue");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }
    }
}
