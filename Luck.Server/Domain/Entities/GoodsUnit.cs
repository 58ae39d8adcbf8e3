/*
 * Holds the goods-unit record, which has delete and enable flags and a creation time, and two
 * lightweight oil records. OilInfo points to its class through ClassID.
 */
using Luck.Common.Core;
using System;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// IsDelete uses 0/1 but IsEnable uses 1/2. A default-constructed object therefore has IsEnable
    /// 0 and reads as neither enabled nor disabled.
    /// </summary>
    public class GoodsUnit: EntityBase<string>
    {
        /// <summary>
        /// 加油机单位
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 删除状态（0：正常；1：已删除）
        /// </summary>
        public int IsDelete { get; set; }
        /// <summary>
        /// 是否启用（1：已启用；2：已禁用）
        /// </summary>
        public int IsEnable { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public Int64 CreateTime { get; set; }
    }

    public class OilInfo
    { 
        public string Id { get; set; }        //油ID
        public string OilsName { get; set; }        //油品名称
        /// <summary>
        /// Holds the Id of an OilsClassInfo entry; both are strings, and nothing here enforces the
        /// link.
        /// </summary>
        public string ClassID { get; set; }        //油所属大类ID
        public byte  IsDelete { get; set; }        //是否删除
    }


    public class OilsClassInfo
    { 
        public string Id { get; set; }        //油类ID
        public string ClassName { get; set; }        //油类名称
        public byte  IsDelete { get; set; }        //是否删除
    }
}
