/*
 * Extends the shared request context with WeChat values: the caller's OpenID, an account-type byte
 * and the public account name.
 */
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.DTO;
using System;
using Luck.Garvetra.Data;
using Luck.Common.Extensions;

namespace Luck.Server.Application
{
    /// <summary>
    /// Inherits every shop, company and connection field, so it can be passed wherever a
    /// ChainWorkContext is expected.
    /// </summary>
    public class WeChatWorkContext : ChainWorkContext
    {
        /// <summary>
        /// 微信 接受微信openID
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 微信 接受微信账户类型公司网店还是公众号
        /// </summary>
        public Byte WeChatType { get; set; }

        /// <summary>
        /// 微信 接受微信公众号名
        /// </summary>
        public string PublicNumberName { get; set; }
    }
}
