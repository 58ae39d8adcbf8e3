/*
 * Configures how EF stores CompList: table tbl_complist, primary key ID, and nothing else is set
 * here.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class CompListMapping : EntityTypeConfiguration<CompList>
    {
        public CompListMapping()
        {
            this.ToTable("tbl_complist");
            this.HasKey(l => l.ID);
        }
    }
}
