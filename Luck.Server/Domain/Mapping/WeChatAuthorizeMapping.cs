/*
 * Maps WeChatAuthorize to tbl_v8_wx_authorizer with Id as key; ToTable is needed since the names
 * differ.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class WeChatAuthorizeMapping : EntityTypeConfiguration<WeChatAuthorize>
    {
        public WeChatAuthorizeMapping()
        {
            this.ToTable("tbl_v8_wx_authorizer");
            this.HasKey(l => l.Id);
        }
    }
}
