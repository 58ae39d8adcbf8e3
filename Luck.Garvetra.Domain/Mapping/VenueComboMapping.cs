/*
 * Maps VenueCombo to the tbl_venue_combo table with Id as primary key. ShopID is required and at
 * most 50 characters long, and CompID is required.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class VenueComboMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VenueCombo>
    {
        public VenueComboMapping()
        {
            this.ToTable("tbl_venue_combo");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
