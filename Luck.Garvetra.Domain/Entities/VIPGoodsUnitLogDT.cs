/*
 * Page result class that copies VIPGoodsUnitLog field by field. Id, UnitID, CreateTime and
 * ModifyTime are strings here instead of Int64, so values must be converted when moving between
 * the two types.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 页面返回类-单位管理
    /// </summary>
    public class VIPGoodsUnitLogDT
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public string Id { get; set; }
        public string UnitID { get; set; }
        public int CompID { get; set; }
        public string UnitName { get; set; }
        public int IsDelete { get; set; }
        public int IsSystem { get; set; }
        public int IsEnable { get; set; }
        public string CreateUid { get; set; }
        public string CreateTime { get; set; }
        public string ModifyTime { get; set; }
        public string ModifyUid { get; set; }
        public Int32 Sort { get; set; }
    }
}
