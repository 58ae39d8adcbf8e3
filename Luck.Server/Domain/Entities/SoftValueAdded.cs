/*
 * An add-on package record with a title, system type and state. It also has a soft-delete flag,
 * creator, modifier and deleter ids with their times, and two decimal prices.
 */
using System;
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class SoftValueAdded : EntityBase
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Title { get; set; }
        public int SystemType { get; set; }
        public int State { get; set; }

        public int IsDelete { get; set; }

        public string CreateUid { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime ModifyTime { get; set; }
        public string ModifyUid { get; set; }

        /// <summary>
        /// DeleteTime is a non-nullable DateTime, so a row that was never deleted still holds
        /// DateTime.MinValue unless it is set.
        /// </summary>
        public DateTime DeleteTime { get; set; }

        public string DeleteUid { get; set; }

        /// <summary>
        /// 官方报价
        /// </summary>
        public decimal OfficialPrice { get; set; }

        /// <summary>
        /// 代理发布
        /// </summary>
        public decimal AgentPrice { get; set; }
    }
}
