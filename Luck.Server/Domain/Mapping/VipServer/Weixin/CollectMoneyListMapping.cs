/*
 * Maps CollectMoneyList to tbl_v8_comp_mp_info, keyed on uppercase ID. The using needs global::
 * because the sibling VipServer.System namespace would otherwise capture System.
 */
namespace Luck.Server.Domain.Mapping.VipServer.Weixin
{
    using Luck.Server.Domain.Entities;
    using global::System.Data.Entity.ModelConfiguration;

    /// <summary>
    /// 收钱吧公众号信息表
    /// </summary>
    public class CollectMoneyListMapping : EntityTypeConfiguration<CollectMoneyList>
    {
        public CollectMoneyListMapping()
        {
            //映射数据表、视图名称
            this.ToTable("tbl_v8_comp_mp_info");

            //设置主键
            this.HasKey(l => l.ID);

        }
    }
}
