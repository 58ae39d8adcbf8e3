/*
 * Maps RoomRegion to the tbl_room_region table with Id as primary key. ShopID must be present and
 * at most 50 characters, and CompID must be present.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping.Room
{
    public class RoomRegionMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RoomRegion>
    {
        public RoomRegionMapping()
        {
            this.ToTable("tbl_room_region");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
