/*
 * Entity Framework configuration that maps MpDelayDeliveryLog to the mp_delaydelivery_log table,
 * using Id as the primary key and marking CompID as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.MP
{
    public class MpDelayDeliveryLogMapping : EntityTypeConfiguration<MpDelayDeliveryLog>
    {
        public MpDelayDeliveryLogMapping()
        {
            this.ToTable("mp_delaydelivery_log");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
