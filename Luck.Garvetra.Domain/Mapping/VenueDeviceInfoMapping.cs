/*
 * Maps VenueDeviceInfo to the tbl_venue_device table, keyed on Id. Both ShopID and CompID are
 * marked required, so those columns are non-nullable, and ShopID holds at most 50 characters.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    /// <summary>
    /// 台桌绑定设备
    /// </summary>
    public class VenueDeviceInfoMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VenueDeviceInfo>
    {
        public VenueDeviceInfoMapping()
        {
            this.ToTable("tbl_venue_device");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
