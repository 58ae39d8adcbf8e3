/*
 * Entity Framework configuration that maps MarketingRemind to the tbl_marketing_remind table, with
 * Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Marketing
{
    public class MarketingRemindMapping : EntityTypeConfiguration<MarketingRemind>
    {
        public MarketingRemindMapping()
        {
            this.ToTable("tbl_marketing_remind");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
