using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// 企业微信
    /// </summary>
    public class EnterpriseExternal: GarvetraEntityBase
    {
        /// <summary>
        /// 门店外部联系人会员的id
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 外部成员ID
        /// </summary>
        public string qy_userid { get; set; }
        /// <summary>
        /// 总部会员唯一标识
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// 外部联系人的userid ->下游
        /// </summary>
        public string external_userid { get; set; }
        /// <summary>
        ///  外部联系人的类型，1表示该外部联系人是微信用户，2表示该外部联系人是企业微信用户
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 外部联系人的姓名或别名 ->昵称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 外部联系人性别 0-未知 1-男性 2-女性 ->对应总部性别
        /// </summary>
        public string gender { get; set; }
        /// <summary>
        /// 只有在用户的企业跟微工作台(原企业号) 绑定到同一个开发者账号下时才返回
        /// </summary>
        public string unionid { get; set; }
        /// <summary>
        /// 外部联系人头像，代开发自建应用需要管理员授权才可以获取，第三方不可获取，上游企业不可获取下游企业客户该字段
        /// </summary>
        public string avatar { get; set; }


    }
}
