/*
 * Maps WxMallAdvert to the wx_mall_advert table with Id as primary key. CompID is required, and
 * other columns follow Entity Framework conventions.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallAdvertMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxMallAdvert>
    {
        public WxMallAdvertMapping()
        {
            this.ToTable("wx_mall_advert");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
