/*
 * Maps StaffQyUser onto table StaffQyUser keyed by Id; ServerDbContext picks it up through its
 * reflection scan.
 */
using Luck.Server.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Server.Domain
{
    public class StaffQyUserMapping : EntityTypeConfiguration<StaffQyUser>
    {
        public StaffQyUserMapping()
          : base()
        {
            this.ToTable("StaffQyUser");
            this.HasKey(l => l.Id);
        }
    }
}
