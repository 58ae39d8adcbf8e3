/*
 * Maps WxCategoryTemplateCustomContent to wx_category_template_custom_content, keyed on id.
 * compId, named as it stands in lowercase, is marked required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxCategoryTemplateCustomContentMapping : EntityTypeConfiguration<WxCategoryTemplateCustomContent>
    {

        public WxCategoryTemplateCustomContentMapping()
        {
            this.ToTable("wx_category_template_custom_content");
            this.HasKey(f=>f.id);
            this.Property(f => f.compId).IsRequired(); 
        }

    }
}
