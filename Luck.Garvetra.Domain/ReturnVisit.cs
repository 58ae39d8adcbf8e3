using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 回访
    /// </summary>
    public class ReturnVisit: GarvetraEntityBase
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 会员手机号
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 总部会员唯一标识
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// 企业微信账号
        /// </summary>
        public string MasterAccount { get; set; }
    }
}
