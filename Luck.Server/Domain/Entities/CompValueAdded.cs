namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 商家增值服务
    /// </summary>
    public class CompValueAdded : EntityBase
    {
        /// <summary>
        /// CompID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// ModuleID
        /// </summary>
        public int ModuleID { get; set; }

        /// <summary>
        /// TotalMoney
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// DiscountMoney
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// TotalNumber
        /// </summary>
        public int TotalNumber { get; set; }

        /// <summary>
        /// PayMoney
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// CreateTime
        /// </summary>
        public System.DateTime CreateTime { get; set; }

        /// <summary>
        /// CreateUid
        /// </summary>
        public int CreateUid { get; set; }

        /// <summary>
        /// ExpiryAt
        /// </summary>
        public System.DateTime ExpiryAt { get; set; }
    }



}
