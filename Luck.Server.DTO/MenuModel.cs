/*
 * Describes one menu entry: route and controller names, i18n key, label, action, table, depth
 * code, icons, leaf and status values, order index and method values.
 */
using System;

namespace Luck.Server.DTO
{
    public class MenuModel
    {
        public int Id { get; set; }

        public string RouteName { get; set; }

        public string ConName { get; set; }

        public string I18n { get; set; }

        public string Name { get; set; }

        public string Action { get; set; }

        public string TableName { get; set; }

        public string DepthCode { get; set; }

        public string Icon { get; set; }

        /// <summary>
        /// IsLeaf and Status are bytes, so each ranges from 0 to 255.
        /// </summary>
        public byte IsLeaf { get; set; }

        public int OrderIndex { get; set; }

        public byte Status { get; set; }

        /// <summary>
        /// Methods and RowMethods are 64-bit integers; this type gives no meaning to particular
        /// values.
        /// </summary>
        public long Methods { get; set; }

        public long RowMethods { get; set; }
        /// <summary>
        /// 版本类型 0手机端 2鹿药端
        /// </summary>
        public int VersionType { get; set; }
        /// <summary>
        /// 渐变色Icon
        /// </summary>
        public string Icon_new { get; set; }
    }
}
