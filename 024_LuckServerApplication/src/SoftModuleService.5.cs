using Luck.Server.DTO;
using Newtonsoft.Json;
using Luck.Common.Extensions;
using Luck.Server.Domain.Entities;
using Luck.Common.Utility;
using Luck.Garvetra.Core;

namespace Luck.Server.Application
{
    public partial class SoftModuleService : ServiceBase
    {
    }
}
