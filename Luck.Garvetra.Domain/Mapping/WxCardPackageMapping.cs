/*
 * Maps WxCardPackage to the wx_card_package table, keyed on Id. CompID is the single property
 * marked required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxCardPackageMapping : EntityTypeConfiguration<WxCardPackage>
    {

        public WxCardPackageMapping()
        {
            this.ToTable("wx_card_package");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
