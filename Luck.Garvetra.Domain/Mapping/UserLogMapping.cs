/*
 * Maps UserLog to tbl_user_log. UserName may be null and is capped at 50 characters, while ShopID
 * (up to 50 characters) and CompID are required.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    /// <summary>
    /// 用户日志数据库映射
    /// </summary>
    public class UserLogMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<UserLog>
    {
        public UserLogMapping()
        {
            this.ToTable("tbl_user_log");
            // Composite primary key: a row is identified by Id together with CreateTime, so a key
            // lookup needs both values.
            this.HasKey(l => new { l.Id,l.CreateTime});
            this.Property(l => l.UserName).HasMaxLength(50).IsOptional();
            this.Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
