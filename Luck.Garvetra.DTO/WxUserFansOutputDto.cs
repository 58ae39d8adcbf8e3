/*
 * One row of an official-account fan list, joining a member's card with that member's follower
 * record.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 公众号粉丝列表行（会员卡与公众号会员关联）
    /// </summary>
    public class WxUserFansOutputDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string Id { get; set; }

        public string CardID { get; set; }

        public string NickName { get; set; }

        public int Sex { get; set; }

        /// <summary>
        /// 最后关注时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// OpenID identifies the follower only within the account named by AppID, because WeChat
        /// issues openids per app.
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string PhotoUri { get; set; }

        public string AppID { get; set; }

        /// <summary>
        /// CompID is an int here.
        /// </summary>
        public int CompID { get; set; }
    }
}
