/*
 * Entity Framework configuration that maps MarketingMemTag to the tbl_marketing_memtag table, with
 * Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Marketing
{
    public class MarketingMemTagMapping : EntityTypeConfiguration<MarketingMemTag>
    {
        public MarketingMemTagMapping()
        {
            this.ToTable("tbl_marketing_memtag");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
