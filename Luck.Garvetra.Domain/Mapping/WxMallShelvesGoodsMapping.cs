/*
 * Maps WxMallShelvesGoods to wx_mall_shelves_goods with Id as primary key. No property is marked
 * required here.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallShelvesGoodsMapping : EntityTypeConfiguration<WxMallShelvesGoods>
    {

        public WxMallShelvesGoodsMapping()
        {
            this.ToTable("wx_mall_shelves_goods");
            this.HasKey(f=>f.Id);
        }

    }
}
