/*
 * Entity Framework configuration that stores ComboGoodsDetail in tbl_combo_detail. It is keyed by
 * the Id inherited from EntityBase<string>. ShopID is required with a 50-character limit, and
 * CompID is required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Goods
{
    public class ComboGoodsDetailMapping : EntityTypeConfiguration<ComboGoodsDetail>
    {
        public ComboGoodsDetailMapping() 
        {
            this.ToTable("tbl_combo_detail");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired(); 
        }
    }
}
