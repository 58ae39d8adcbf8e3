/*
 * Maps VipDbServer to tbl_v8_database, keyed on Id. The using needs global:: because this
 * namespace ends in System, which would otherwise shadow the root System namespace.
 */
namespace Luck.Server.Domain.Mapping.VipServer.System
{
    using global::System.Data.Entity.ModelConfiguration;
    using Luck.Server.Domain.Entities;
    /// <summary>
    /// 会员数据库实体
    /// </summary>
    public class VipDbServerMapping : EntityTypeConfiguration<VipDbServer>
    {
        public VipDbServerMapping()
        {
            //映射数据表、视图名称
            this.ToTable("tbl_v8_database");

            //设置主键
            this.HasKey(l => l.Id);

        }
    }
}
