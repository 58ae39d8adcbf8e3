using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Authority;
using Luck.Garvetra.Domain.Entity;
using Luck.Garvetra.SMS;
using Luck.Garvetra.SMS.Ihuyi;

namespace Luck.Server.Application
{
    public class CompWxAuthService
    {
        public CompWxAuthService() { }
    }
}
