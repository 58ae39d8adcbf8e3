/*
 * Holds one staff performance entry linking a staff member to an order code, with decimal amounts
 * Point, Other, Project and Money and optional goods and level IDs.
 */
using Luck.Server.Domain.Entities.BraneTia;

namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 职员业绩
    /// </summary>
    public class JJK_StaffLogInfo
    {
        public string Id { get; set; }
        public string StaffID { get; set; }
        public string StaffName { get; set; }
        public string ClassID { get; set; }
        /// <summary>
        /// StaffType is a byte code whose values this class does not define.
        /// </summary>
        public byte StaffType { get; set; }
        public string OrderCode { get; set; }
        public string Remark { get; set; }
        public string CreateTime { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
        /// <summary>
        /// Point, Other, Project and Money are separate decimals; nothing here sums them.
        /// </summary>
        public decimal Point { get; set; }
        public decimal Other { get; set; }
        public decimal Project { get; set; }
        public string GoodsID { get; set; }
        public string LevelID { get; set; }
        public decimal Money { get; set; }
        public string ClassName { get; set; }
        public string ShopName { get; set; }
        public string OnlineUserKey { get; set; }
    }
}
