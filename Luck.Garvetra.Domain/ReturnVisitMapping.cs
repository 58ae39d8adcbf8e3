/*
 * Maps ReturnVisit to tbl_return_visit keyed on Id; ShopID must be non-null and at most 50
 * characters, CompID is required, and the remaining columns follow conventions.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 回访
    /// </summary>
    public class ReturnVisitMapping : EntityTypeConfiguration<ReturnVisit>
    {
        public ReturnVisitMapping()
        {
            //表
            ToTable("tbl_return_visit");
            //主键
            HasKey(l => l.Id);

            Property(l => l.ShopID).HasMaxLength(50).IsRequired();
            Property(l => l.CompID).IsRequired();
        }
    }
}
