/*
 * Entity Framework 6 configuration that binds SoftVersion to table tbl_v8_version, keyed on Id;
 * the constructor applies both settings.
 */
using Luck.Common.Core;
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
	/// <summary>
	/// 软件版本表
	/// </summary>
	public class SoftVersionMapping : EntityTypeConfiguration<SoftVersion>
	{
		public SoftVersionMapping()
		{
			this.ToTable("tbl_v8_version");
			this.HasKey(l => l.Id);
		}
	}
}
