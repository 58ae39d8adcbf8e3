/*
 * Maps WxArticle to the wx_article table with Id as primary key. CompID is marked required, and
 * other columns follow Entity Framework conventions.
 */
using System.Data.Entity.ModelConfiguration.Configuration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxArticleMapping: System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<WxArticle>
    {
        public WxArticleMapping()
        {
            this.ToTable("wx_article");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
