/*
 * Entity Framework 6 configuration that binds SoftValueAddedModule to tbl_soft_value_added_module,
 * with Id as primary key, once added to the model builder.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
	/// <summary>
	/// 增值软件模块表
	/// </summary>
	public class SoftValueAddedModuleMapping : EntityTypeConfiguration<SoftValueAddedModule>
	{
		public SoftValueAddedModuleMapping()
		{
			this.ToTable("tbl_soft_value_added_module");
			this.HasKey(l => l.Id);
		}
	}
}
