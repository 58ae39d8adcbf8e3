/*
 * Maps VenueTimeRule to tbl_venue_time_rule with Id as primary key. No property rules are added,
 * so every other column follows Entity Framework conventions.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class VenueTimeRuleMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<VenueTimeRule>
    {
        public VenueTimeRuleMapping()
        {
            this.ToTable("tbl_venue_time_rule");
            this.HasKey(l => l.Id);
        }
    }
}
