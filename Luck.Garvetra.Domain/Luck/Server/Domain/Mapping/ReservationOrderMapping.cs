/*
 * Maps ReservationOrder to tbl_reservation_order keyed on Id, leaving other columns to
 * conventions; Activator.CreateInstance needs its public parameterless constructor.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class ReservationOrderMapping : EntityTypeConfiguration<ReservationOrder>
    {
        public ReservationOrderMapping()
        {
            ToTable("tbl_reservation_order");
            HasKey(l => l.Id);
        }
    }
}
