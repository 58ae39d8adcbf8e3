/*
 * Plain data holder for one commission-plan row, with no behavior or checks of its own.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 提成方案（旧系统 tbl_commissionplan）
    /// </summary>
    public class JJK_CommissionPlanInfo
    {
        public string Id { get; set; }
        public string ShopID { get; set; }
        public string StaffClassID { get; set; }
        /// <summary>
        /// ComissionModel and ComissionType are raw ints, spelled as the properties stand, with no
        /// enum attached.
        /// </summary>
        public int ComissionModel { get; set; }
        public int ComissionType { get; set; }
        public string GoodsClass { get; set; }
        public string GoodsID { get; set; }
        public string MemLevelID { get; set; }
        /// <summary>
        /// Money, Point, Project and Other each pair a decimal amount with the int unit field that
        /// follows it.
        /// </summary>
        public decimal Money { get; set; }
        public int MoneyUnit { get; set; }
        public decimal Point { get; set; }
        public int PointUnit { get; set; }
        public decimal Project { get; set; }
        public int ProjectUnit { get; set; }
        public decimal Other { get; set; }
        public int OtherUnit { get; set; }
        public string Remark { get; set; }
    }
}
