/*
 * Maps MPTemplateClass onto tbl_v8_single_mp_template_class with Id as its single key; no
 * relationships are configured here.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class MPTemplateClassMapping : EntityTypeConfiguration<MPTemplateClass>
    {
        public MPTemplateClassMapping()
        {
            this.ToTable("tbl_v8_single_mp_template_class");
            this.HasKey(l => l.Id);
        }
    }
}
