/*
 * Tells EF that GoodsUnit rows live in sys_goods_unit and are identified by Id alone.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class GoodsUnitMapping : EntityTypeConfiguration<GoodsUnit>
    {
        public GoodsUnitMapping()
        {
            this.ToTable("sys_goods_unit");
            this.HasKey(l => l.Id);
        }
    }
}
