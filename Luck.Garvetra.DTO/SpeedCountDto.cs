using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 快速消费
    /// </summary>
    public class SpeedCountDto
    {
        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 员工信息集合
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 0：不走积分策略，1：走积分策略
        /// </summary>
        public int IsPass { get; set; }
        /// <summary>
        /// 消费来源（0：门店消费，1：领款机消费）
        /// </summary>
        public int Source { get; set; }

        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
