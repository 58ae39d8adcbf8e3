/*
 * Declares an empty application service with only a parameterless constructor and no members.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.SMS;

namespace Luck.Server.Application
{
    public class CompWxAuthService
    {
        public CompWxAuthService() { }
    }
}
