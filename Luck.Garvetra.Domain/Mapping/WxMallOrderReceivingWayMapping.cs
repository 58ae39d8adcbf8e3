/*
 * Maps WxMallOrderReceivingWay to wx_mall_order_receiving_way with Id as primary key. CompID is
 * required, and no other property constraints are configured here.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallOrderReceivingWayMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxMallOrderReceivingWay>
    {
        public WxMallOrderReceivingWayMapping()
        {
            this.ToTable("wx_mall_order_receiving_way");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
