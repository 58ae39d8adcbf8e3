/*
 * Maps VenueRegion to the tbl_venue_region table with Id as primary key. ShopID must be present
 * and at most 50 characters, and CompID must be present.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class VenueRegionMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VenueRegion>
    {
        public VenueRegionMapping()
        {
            this.ToTable("tbl_venue_region");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
