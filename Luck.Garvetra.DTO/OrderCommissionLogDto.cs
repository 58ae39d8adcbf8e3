namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单提成Dto
    /// </summary>
    public class OrderCommissionLogDto
    {
        /// <summary>
        /// Primary key of the commission record.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 消费订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 消费明细ID 若该提成作用分类维度 则该值为对应分类ID
        /// </summary>
        public string DetailID { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        ///  员工名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 员工类型 0-普通员工 1-美容师
        /// </summary>
        public int StaffType { get; set; }

        /// <summary>
        /// 提成分配类型  0-正常上牌 1-替牌到餐厅 2-替牌到房间
        /// </summary>
        public int AssignType { get; set; }

        /// <summary>
        /// 是否辅助提成，0-否，1-是
        /// </summary>
        public int IsResting { get; set; }

        /// <summary>
        /// 员工分类名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 提成金额
        /// </summary>
        public decimal CommissionMoney { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
