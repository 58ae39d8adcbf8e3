using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单员工提成Dto
    /// @CRQ：20190815001
    /// </summary>
    public class OrderStaffCommissionDto
    {
        /// <summary>
        /// 开单员工ID
        /// </summary>
        public string StaffId { get; set; }

        /// <summary>
        /// 提成金额
        /// </summary>
        public decimal CommissionMoney { get; set; }

        /// <summary>
        /// 提成比例 (a manual commission given as a rate)
        /// </summary>
        public decimal CommissionRate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 员工名称
        /// @CRQ:20190918003
        /// </summary>
        public string StaffName { get; set; }
        
        /// <summary>
        /// 员工类型：0-提成员工；1-发型设计师
        /// </summary>
        public int AssignType { get; set; }
        
        /// <summary>
        /// 员工提成绑定的消费明细ID
        /// </summary>
        public string OrderDetailID { get; set; }

        /// <summary>
        /// 商品类型（0-交易项目;1-产品;2-套餐;3-油品）
        /// 用于服务端计算商品提成的逻辑
        /// </summary>
        public int Type { get; set; }
    }
}
