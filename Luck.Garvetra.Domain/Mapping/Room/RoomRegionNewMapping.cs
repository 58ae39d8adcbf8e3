/*
 * Entity Framework configuration that maps RoomRegionNew to tbl_new_room_area, keyed by the
 * lowercase id property. shop_id is required and capped at 50 characters, and compId is required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Room
{
    public class RoomRegionNewMapping : EntityTypeConfiguration<RoomRegionNew>
    {
        public RoomRegionNewMapping()
        {
            this.ToTable("tbl_new_room_area");
            this.HasKey(l => l.id);
            this.Property(l => l.shop_id).HasMaxLength(50).IsRequired();
            this.Property(l => l.compId).IsRequired();
        }
    }
}
