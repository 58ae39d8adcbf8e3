/*
 * Maps the Master entity to the tbl_user table for Entity Framework with Id as primary key. ShopID
 * is required and capped at 50 characters, and CompID is required too.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    /// <summary>
    /// 人员业务数据库映射
    /// </summary>
    public class MasterMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Master>
    {
        public MasterMapping()
        {
            this.ToTable("tbl_user");
            this.HasKey(l => l.Id);
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
