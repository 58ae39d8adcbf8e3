/*
 * Carries a company record and the request context together for synchronizing SMS counts.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Server.DTO;

namespace Luck.Server.Application
{
    /// <summary>
    /// 短信降价服务数量同步
    /// </summary>
    public class SynchroSmsNumberDto
    {
        public CompInfo compInfo { get; set; }
        /// <summary>
        /// Uses the same base context type as the other request DTOs.
        /// </summary>
        public ChainWorkContext workContext { get; set; }
    }
}
