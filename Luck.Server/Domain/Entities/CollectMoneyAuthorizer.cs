/*
 * Plain data holder that pairs a CollectMoneyID with an authorizer appid, its access and refresh
 * tokens, profile info and expiry. It declares its own string ID and has no base class.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class CollectMoneyAuthorizer
    {
        public string ID { get; set; }

        public int CollectMoneyID { get; set; }

        public string authorizer_appid { get; set; }

        public string authorizer_access_token { get; set; }

        public string authorizer_refresh_token { get; set; }

        public string authorizer_info { get; set; }

        /// <summary>
        /// ExpirexIn is a string, so any expiry arithmetic must parse it first.
        /// </summary>
        public string ExpirexIn { get; set; }

        public long AddTime { get; set; }

        public long CreateTime { get; set; }

        /// <summary>
        /// 授权方原始id
        /// </summary>
        public string authorizer_origin_id { get; set; } 
        /// <summary>
        /// 用户版本
        /// </summary>
        public string user_version { get; set; }
    }
}
