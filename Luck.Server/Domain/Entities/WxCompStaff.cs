/*
 * Links a WeChat OpenID to a staff id within a company.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class WxCompStaff : EntityBase
    {
        public string OpenID { get; set; }
        public int CompID { get; set; }
        public string StaffID { get; set; }
    }
}
