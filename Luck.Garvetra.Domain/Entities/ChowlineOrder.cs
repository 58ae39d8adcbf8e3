using System.Data.Common;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 取号实体
    /// </summary>	
    public class ChowlineOrder : EntityBase<string>
    {
        /// <summary>
        /// 当前人数、排队人数
        /// </summary>
        public int PeopleCount { get; set; }
        /// <summary>
        /// 取号编号
        /// </summary>
        public string ChowlineNo { get; set; }
        /// <summary>
        /// 进餐时间
        /// </summary>
        public long EatTime { get; set; }
        /// <summary>
        /// 离开时间
        /// </summary>
        public long OutTime { get; set; }
        /// <summary>
        /// 取号时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 取号人名字
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 人数下限
        /// </summary>
        public int PeopleMin { get; set; }
        /// <summary>
        /// 人数上限
        /// </summary>
        public int PeopleMax { get; set; }
        /// <summary>
        /// 等待时间、分钟
        /// </summary>
        public int WaitTime { get; set; }
        /// <summary>
        /// 具体包间ID
        /// </summary>
        public string ClassifyId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 0|已取号|1已进餐|2已过号
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 会员OpenId
        /// </summary>
        public string OpenID { get; set; }

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChowlineOrder()
        {
        }
        #endregion
    }
}
