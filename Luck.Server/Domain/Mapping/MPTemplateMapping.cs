/*
 * Maps MPTemplate to tbl_v8_single_mp_template with key Id; two tracked entities sharing an Id
 * make EF fail.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class MPTemplateMapping : EntityTypeConfiguration<MPTemplate>
    {
        public MPTemplateMapping()
        {
            this.ToTable("tbl_v8_single_mp_template");
            this.HasKey(l => l.Id);
        }
    }
}
