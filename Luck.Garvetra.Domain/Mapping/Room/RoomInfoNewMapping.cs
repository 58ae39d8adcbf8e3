/*
 * Maps RoomInfoNew to tbl_new_room, a table apart from tbl_room, keyed on id. shop_id is required
 * and limited to 50 characters, and compId is required.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping.Room
{
    public class RoomInfoNewMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RoomInfoNew>
    {
        public RoomInfoNewMapping()
        {
            this.ToTable("tbl_new_room");
            this.HasKey(l => l.id);
            this.Property(l => l.shop_id).HasMaxLength(50).IsRequired();
            this.Property(l => l.compId).IsRequired();
        }
    }
}
