/*
 * Maps OrderVenueDetail to tbl_order_venue_detail keyed on Id, leaving other columns to
 * conventions; Activator.CreateInstance needs its public parameterless constructor.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class OrderVenueDetailMapping : EntityTypeConfiguration<OrderVenueDetail>
    {
        public OrderVenueDetailMapping()
        {
            ToTable("tbl_order_venue_detail");
            HasKey(l => l.Id);
        }
    }
}
