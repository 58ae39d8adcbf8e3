/*
 * Maps VenueInfo to the tbl_venue table with Id as primary key. It requires CompID and a ShopID no
 * longer than 50 characters.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class VenueInfoMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VenueInfo>
    {
        public VenueInfoMapping()
        {
            this.ToTable("tbl_venue");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
