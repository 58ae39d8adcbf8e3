/*
 * Records one sent SMS batch. It holds the account, signature, type, message and mobile counts,
 * content, state, owning company and shop, a creation time, and string ids for company, shop and
 * staff.
 */
using System;

namespace Luck.Server.Domain.Entities
{
    public class SmsHis
    {
        public int ID { get; set; }

        public string SmsNumber { get; set; }

        public string Gallery { get; set; }

        public byte SmsType { get; set; }

        public int SmsCount { get; set; }

        public string Mobile { get; set; }

        public int MobileCount { get; set; }

        public string Content { get; set; }

        public int State { get; set; }

        public string StateInfo { get; set; }

        public int TimedID { get; set; }

        public int CompID { get; set; }

        /// <summary>
        /// ShopID is an int here while uShopID is a string, and both exist side by side.
        /// </summary>
        public int ShopID { get; set; }

        /// <summary>
        /// The time is kept as a long, while CreateTime2 carries the DateTime form. Nothing in this
        /// class keeps the two in step.
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// CreateTime转化后的时间
        /// </summary>
        public DateTime CreateTime2 { get; set; }

        /// <summary>
        /// 加盟商号
        /// </summary>
        public string uCompID { get; set; }

        /// <summary>
        /// 门店号
        /// </summary>
        public string uShopID { get; set; }

        /// <summary>
        /// 员工8位ID
        /// </summary>
        public string uStoreID { get; set; }
    }
}
