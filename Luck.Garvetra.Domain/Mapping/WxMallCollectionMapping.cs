/*
 * Maps WxMallCollection to the wx_mall_collection table, keyed on Id. CompID is marked required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallCollectionMapping : EntityTypeConfiguration<WxMallCollection>
    {

        public WxMallCollectionMapping()
        {
            this.ToTable("wx_mall_collection");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
