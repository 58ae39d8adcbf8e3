/*
 * Maps WxArticleCategory to the wx_article_category table, keyed on Id. CompID is the only
 * property marked required, so that column is non-nullable.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxArticleCategoryMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxArticleCategory>
    {
        public WxArticleCategoryMapping()
        {
            this.ToTable("wx_article_category");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
