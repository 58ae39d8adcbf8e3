/*
 * Maps QyAuthCode onto table tbl_v8_qywx_authorizer keyed by Id; ServerDbContext finds it by
 * reflection.
 */
using Luck.Server.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Server.Domain
{
    public class QyAuthCodeMapping : EntityTypeConfiguration<QyAuthCode>
    {
        public QyAuthCodeMapping()
          : base()
        {
            this.ToTable("tbl_v8_qywx_authorizer");
            this.HasKey(l => l.Id);
        }
    }
}
