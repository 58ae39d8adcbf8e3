/*
 * Join row linking a module id to an add-on id.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SoftValueAddedModule : EntityBase
    {
        public int ModuleId { get; set; }
        public int  AddedId { get; set; }
        
    }
}
