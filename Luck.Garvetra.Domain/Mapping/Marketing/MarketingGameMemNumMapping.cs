/*
 * Entity Framework configuration that maps MarketingGameMemNum to the tbl_marketing_game_memnum
 * table, using Id as the primary key and marking CompID as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Marketing
{
    public class MarketingGameMemNumMapping : EntityTypeConfiguration<MarketingGameMemNum>
    {
        public MarketingGameMemNumMapping()
        {
            this.ToTable("tbl_marketing_game_memnum");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
