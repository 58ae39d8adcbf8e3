namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using Luck.Garvetra.Core;

    /// <summary>
    /// 服务人员企业微信用户
    /// </summary>
    public class StaffQyUser 
    {
        /// <summary>
        /// 企业成员Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 企业成员userId
        /// </summary>
        public string qy_userid { get; set; }

        /// <summary>
        /// 所属企业Id
        /// </summary>
        public string qy_corpid { get; set; }        

        /// <summary>
        /// 该成员在小程序中的openId
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 企微通讯录-→服务人员信息-employee_id
        /// </summary>
        public string MasterId { get; set; }

        /// <summary>
        /// 企微logic-门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 企微logic-CompID
        /// </summary>
        public int CompID { get; set; }
    }
}
