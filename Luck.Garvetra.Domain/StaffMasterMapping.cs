/*
 * Maps StaffMaster to tbl_staff_master keyed on Id; it sets no length or required rules, so every
 * other column follows conventions.
 */
using Luck.Garvetra.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 会员与员工关系表
    /// </summary>
    public class StaffMasterMapping : EntityTypeConfiguration<StaffMaster>
    {
        public StaffMasterMapping()
        {
            //表
            ToTable("tbl_staff_master");
            //主键
            HasKey(l => l.Id);
        }
    }
}
