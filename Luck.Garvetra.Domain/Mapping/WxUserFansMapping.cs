/*
 * Maps WxUserFans to the wx_user_fans table with Id as primary key. CompID is required, so its
 * column is non-nullable.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxUserFansMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxUserFans>
    {
        public WxUserFansMapping()
        {
            this.ToTable("wx_user_fans");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
