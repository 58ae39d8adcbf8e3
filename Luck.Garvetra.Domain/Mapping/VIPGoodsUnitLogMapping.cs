/*
 * Maps VIPGoodsUnitLog to table tbl_goods_unit_log; the table name omits the VIP part, and Id is
 * the key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class VIPGoodsUnitLogMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.VIPGoodsUnitLog>
    {
        public VIPGoodsUnitLogMapping()
        {
            ToTable("tbl_goods_unit_log");
            HasKey(l => l.Id);
        }
    }
}
