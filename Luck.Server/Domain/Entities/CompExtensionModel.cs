namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;

    /// <summary>
    /// 商家拓展模块
    /// </summary>
    public class CompExtensionModel : EntityBase
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public int ModelID { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID { get; set; }


        /// <summary>
        /// 是否到期
        /// </summary>
        public int OverdueStatus { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
