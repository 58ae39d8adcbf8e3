/*
 * A ServiceBase subclass that adds no members of its own.
 */
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;

namespace Luck.Server.Application
{
    public class SoftVersionModuleService : ServiceBase
    {
    }
}
