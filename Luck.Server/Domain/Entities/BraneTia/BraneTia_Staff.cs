/*
 * An employee's class, name, contacts and address. It also holds byte flags for opening cards,
 * selling, taking payment, counting stock and combining, plus a delete flag.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_Staff : BraneTiaEntityBase
    {
        //分类编号
        public string ClassID { get; set; }
        //员工名称
        public string StaffName { get; set; }
        //电话
        public string Phone { get; set; }
        //手机
        public string Mobile { get; set; }
        //地址
        public string Address { get; set; }
        //可开卡
        public byte IsReg { get; set; }
        //可销售
        public byte IsSales { get; set; }
        //可收银
        public byte IsPay { get; set; }
        //可盘点
        public byte IsCount { get; set; }
        //可组合
        public byte IsCombo { get; set; }
        //删除标记
        public byte IsDelete { get; set; }
        /// <summary>
        /// CompID and ShopID tie the employee to a company and a shop.
        /// </summary>
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }

    }
}
