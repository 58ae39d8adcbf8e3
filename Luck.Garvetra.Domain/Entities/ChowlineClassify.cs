using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 叫号类目
    /// </summary>
   public class ChowlineClassify : Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 类目名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 人数（小）
        /// </summary>
        public  int PeopleMin { get; set; }
        /// <summary>
        /// 人数（大）
        /// </summary>
        public int PeopleMax { get; set; }
        /// <summary>
        /// 等待时间
        /// </summary>
        public int WaitTime { get; set; }
        /// <summary>
        /// 标签
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// 入账时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 状态 是否有效0=无效 1=有效  
        /// </summary>
        public Int32 IsDelete { get; set; }

    }
}
