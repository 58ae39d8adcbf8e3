/*
 * Maps EnterpriseExternal to tbl_enterprise_external keyed on Id; ShopID must be non-null and at
 * most 50 characters, CompID is required, and other columns follow conventions.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain
{
    public class EnterpriseExternalMapping : EntityTypeConfiguration<EnterpriseExternal>
    {
        /// <summary>
        /// 企业微信
        /// </summary>
        public EnterpriseExternalMapping()
        {
            ToTable("tbl_enterprise_external");
            HasKey(l => l.Id);
            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
    }
}
