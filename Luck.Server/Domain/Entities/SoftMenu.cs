/*
 * A menu tree node: route, name, i18n key, a ParentId linking it to its parent, sort order, state,
 * permission string, system type, category, page flag and icon.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SoftMenu : EntityBase
    {
        public  string RouteUrl { get; set; }
        public  string MenuName { get; set; }

        public string I18n { get; set; }

        public  int ParentId { get; set; }

        public  int Sort { get; set; }
        public  int State { get; set; }

        public  string Permissions { get; set; }

        public  int  SystemType { get; set; }

        public  int  Category { get; set; }

        public  int  IsPage { get; set; }

        public  string Icon { get; set; }
    }
}
