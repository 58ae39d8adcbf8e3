/*
 * A system navigation model holding route and controller names, an i18n key, name, action, table,
 * depth code and icon. It also has a leaf flag, order, status, long Methods and RowMethods values,
 * and a version type.
 */
using System;
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SystemModel : EntityBase
    {
        public string RouteName { get; set; }
        public string ConName { get; set; }
        public string I18n { get; set; }
        public string Name { get; set; }
        public string Action { get; set; }
        public string TableName { get; set; }
        public string DepthCode { get; set; }
        public string Icon { get; set; }
        public byte IsLeaf { get; set; }
        public int OrderIndex { get; set; }
        public byte Status { get; set; }
        public long Methods { get; set; }
        public long RowMethods { get; set; }
        public int  VersionType { get; set; }
    }
}
