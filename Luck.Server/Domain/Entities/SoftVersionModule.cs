/*
 * Join row linking a version id to a module id.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SoftVersionModule : EntityBase
    {
        public int VersionId { get; set; }
        public int ModuleId { get; set; }
    }
}
