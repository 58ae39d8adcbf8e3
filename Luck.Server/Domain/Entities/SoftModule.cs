/*
 * A module tree node with a title, action URL, module key and permissions, a ParentId link, sort
 * and state, system and client type codes, and flags for module status, operator auth and version
 * assignment.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SoftModule : EntityBase
    {
        public  string  Title { get; set; }
        public string I18n { get; set; }
        public  string ActionUrl { get; set; }
        public  int Sort { get; set; }
        public  int State { get; set; }
        public  string ModuleKey { get; set; }
        public  string Permissions { get; set; }
        public  int  ParentId { get; set; }
        public  int  IsModule { get; set; }
        public  int  SystemType { get; set; }
        public  int  ClientType { get; set; }
        /// <summary>
        /// 是否开通  店长加强 
        /// </summary>
        public   int  IsOperatorAuth { get; set; }

        /// <summary>
        /// 是否版本分配  版本分配需要
        /// </summary>
        public   int  ModuleType { get; set; }
    }
}
