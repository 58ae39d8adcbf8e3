/*
 * Maps WxMallEvaluation to the wx_mall_evaluation table, keyed on Id. CompID is the single
 * required property.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallEvaluationMapping : EntityTypeConfiguration<WxMallEvaluation>
    {

        public WxMallEvaluationMapping()
        {
            this.ToTable("wx_mall_evaluation");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
