/*
 * Maps WxPushMsgCategoryTemplate to wx_push_msg_category_template, keyed on id. The lowercase
 * compId property is marked required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxPushMsgCategoryTemplateMapping : EntityTypeConfiguration<WxPushMsgCategoryTemplate>
    {

        public WxPushMsgCategoryTemplateMapping()
        {
            this.ToTable("wx_push_msg_category_template");
            this.HasKey(f => f.id);
            this.Property(f => f.compId).IsRequired();
        }

    }
}
