/*
 * Holds the current user's ID and company ID, which EntityBase copies into audit and tenant
 * fields.
 */
using System;

namespace Luck.Common.Core
{
    /// <summary>
    ///当前在线用户信息(用户ID,公司ID),用于记录审计信息
    /// </summary>
    public class OnlineUser
    {
        public string UID { get; set; }

        public string GuidSession { get; set; }

        public DateTime CreateTime { get; set; }

        public int CompID { get; set; }
    }
}
