/*
 * Maps VenueSetting to tbl_venue_setting keyed on Id. Only CompID is marked required here, and no
 * ShopID rule or length limit is configured.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class VenueSettingMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VenueSetting>
    {
        public VenueSettingMapping()
        {
            this.ToTable("tbl_venue_setting");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
