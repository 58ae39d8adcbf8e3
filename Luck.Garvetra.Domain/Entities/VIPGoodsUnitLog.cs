/*
 * Describes one unit record per row, with flags for deletion, system ownership and enablement, a
 * sort order, and who created or last changed it and when.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    public class VIPGoodsUnitLog
    {
        /// <summary>
        /// Database key generation is off, so callers must set Id before the row is inserted.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64 Id { get; set; }
        public Int64 UnitID { get; set; }
        public int CompID { get; set; }
        public string UnitName { get; set; }
        public int IsDelete { get; set; }
        public int IsSystem { get; set; }
        public int IsEnable { get; set; }
        public string CreateUid { get; set; }
        public Int64 CreateTime { get; set; }
        public Int64 ModifyTime { get; set; }
        public string ModifyUid { get; set; }
        public Int32 Sort { get; set; }
    }
}
