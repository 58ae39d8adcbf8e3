using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 会员与员工关系表
    /// </summary>
    public class StaffMaster : GarvetraEntityBase
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 总部会员唯一标识
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// 员工总部唯一标识
        /// </summary>
        public string StaffId { get; set; }
        /// <summary>
        /// 企业微信UserID
        /// </summary>
        public string qy_userid { get; set; }
        /// <summary>
        /// 企业微信企业号CorpID
        /// </summary>
        public string qy_corpid { get; set; }
        /// <summary>
        /// 关注该公众号的用户OpenID
        /// </summary>
        public string openid { get; set; }
        /// <summary>
        /// 1服务顾问 2营业员
        /// </summary>
        public int Role { get; set; }
    }
}
