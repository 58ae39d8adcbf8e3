/*
 * Entity Framework 6 configuration that maps SoftVersionModule to tbl_v8_version_module, with Id
 * as its primary key.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
	public class SoftVersionModuleMapping : EntityTypeConfiguration<SoftVersionModule>
	{
		public SoftVersionModuleMapping()
		{
			this.ToTable("tbl_v8_version_module");
			this.HasKey(l => l.Id);
		}
	}
}
