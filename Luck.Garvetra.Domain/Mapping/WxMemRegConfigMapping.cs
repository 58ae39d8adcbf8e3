/*
 * Maps WxMemRegConfig to the wx_member_register_config table with Id as primary key. CompID is
 * required, and other columns use Entity Framework defaults.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping
{
    /// <summary>
    /// 会员注册完善配置表
    /// </summary>
    public class WxMemRegConfigMapping : EntityTypeConfiguration<WxMemRegConfig>
    {
        public WxMemRegConfigMapping()
        {
            this.ToTable("wx_member_register_config");
            this.HasKey(f => f.Id);
            this.Property(f => f.CompID).IsRequired();
        }
    }
}
