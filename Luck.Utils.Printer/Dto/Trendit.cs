using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Newtonsoft.Json;

namespace Luck.Utils.Printer.Dto
{
}
