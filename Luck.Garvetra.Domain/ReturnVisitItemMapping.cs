/*
 * Maps ReturnVisitItem to tbl_returnvisit_item keyed on Id; ShopID must be non-null and at most 50
 * characters, CompID is required, and the remaining columns follow conventions.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 回访记录
    /// </summary>
    public class ReturnVisitItemMapping : EntityTypeConfiguration<ReturnVisitItem>
    {
        public ReturnVisitItemMapping()
        {
            //表
            ToTable("tbl_returnvisit_item");
            //主键
            HasKey(l => l.Id);

            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
    }
}
