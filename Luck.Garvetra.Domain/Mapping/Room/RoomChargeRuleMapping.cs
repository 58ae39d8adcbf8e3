/*
 * Maps RoomChargeRule to tbl_new_room_charge_rule, keyed on id. It uses the property names as they
 * stand (id, shop_id, compId), and shop_id is required and at most 50 characters.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping.Room
{
    public class RoomChargeRuleMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<RoomChargeRule>
    {
        public RoomChargeRuleMapping()
        {
            this.ToTable("tbl_new_room_charge_rule");
            this.HasKey(l => l.id);
            this.Property(l => l.shop_id).HasMaxLength(50).IsRequired();
            this.Property(l => l.compId).IsRequired();
        }
    }
}
