/*
 * One commission record for a staff member on a bill. It notes the goods, shop, class and member
 * level, and whether the entry came from a sale (1) or a return (2). It holds money, points, other
 * and project amounts. StaffLogRoyalty is a flat report shape: up to three staff commissions,
 * three class amounts and a total.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_StaffLog : BraneTiaEntityBase
    {
        //员工编号
        public string StaffID { get; set; }
        //员工姓名
        public string StaffName { get; set; }
        //商品编号
        public string GoodsID { get; set; }
        //门店编号
        public string ShopID { get; set; }
        //分类编号
        public string ClassID { get; set; }
        //等级编号
        public string LevelID { get; set; }
        //提成类型1、消费提成2、退货提成
        public byte StaffType { get; set; }
        //消费金额
        public decimal Money { get; set; }
        //消费积分
        public decimal Point { get; set; }
        //提成
        public decimal Other { get; set; }
        //提提
        public decimal Project { get; set; }
        //关联单号
        public string OrderCode { get; set; }
        //备注
        public string Remark { get; set; }
        //创建时间
        public long CreateTime { get; set; }
        //公司编号
        public int CompID { get; set; }
        //操作人编号
        public string MasterID { get; set; }

    }

    /// <summary>
    /// The numbered slots hold at most three staff and three classes; any more have no field here.
    /// </summary>
    public class StaffLogRoyalty
    {
        public string StaffNameOne { get; set; }
        public decimal CommissionOne { get; set; }
        public string StaffNameTwo { get; set; }
        public decimal CommissionTwo { get; set; }
        public string StaffNameThree { get; set; }
        public decimal CommissionThree { get; set; }
        public string ClassNameOne { get; set; }
        public decimal AmountMoneyOne { get; set; }
        public string ClassNameTwo { get; set; }
        public decimal AmountMoneyTwo { get; set; }
        public string ClassNameThree { get; set; }
        public decimal AmountMoneyThree { get; set; }
        /// <summary>
        /// TotalRoyalty is a settable property of its own and is not computed from the amounts
        /// above.
        /// </summary>
        public decimal TotalRoyalty { get; set; }
    }
}
