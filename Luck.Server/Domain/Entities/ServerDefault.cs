/*
 * Holds default gallery strings for each event and advertising channel, plus integer numbers that
 * select the server hosting each database.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class ServerDefault
    {
        public string Gallery_Event_10086 { get; set; }
        public string Gallery_Event_10010 { get; set; }
        public string Gallery_Event_10000 { get; set; }
        public string Gallery_AD_10086 { get; set; }
        public string Gallery_AD_10010 { get; set; }
        public string Gallery_AD_10000 { get; set; }
        /// <summary>
        /// VipDb所在的服务器
        /// </summary>
        public int DBServer { get; set; }
        /// <summary>
        /// 结营帐数据库所在服务器
        /// </summary>
        public int JYZDBServer { get; set; }
        /// <summary>
        /// VSDBServer is a server number like DBServer and JYZDBServer; its database is not named
        /// here.
        /// </summary>
        public int VSDBServer { get; set; }
    }
}
