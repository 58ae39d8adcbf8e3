/*
 * Maps MasterRole to the tbl_user_role table with Id as primary key. ShopID and CompID are marked
 * required, so their columns are non-nullable, and ShopID is limited to 50 characters.
 */
using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace Luck.Garvetra.Domain.Mapping
{
    /// <summary>
    /// 用户角色业务数据库映射
    /// </summary>
    public class MasterRoleMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<MasterRole>
    {
        public MasterRoleMapping()
        {
            this.ToTable("tbl_user_role");
            this.HasKey(l=>l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
