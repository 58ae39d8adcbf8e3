/*
 * Maps RoomInfo to the tbl_room table with Id as primary key. It requires CompID and a ShopID of
 * no more than 50 characters.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping.Room
{
    public class RoomInfoMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RoomInfo>
    {
        public RoomInfoMapping()
        {
            this.ToTable("tbl_room");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
