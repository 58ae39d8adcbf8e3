/*
 * Mirrors an order record with names as they stand: status, client, several dates, decimal Caseno,
 * Express and Tax, user and department, shipping type and number, info and region.
 */
using System;

namespace Luck.Server.DTO
{
    public class im531_Order
    {
        public int id { get; set; }
        public string status { get; set; }
        public string OrderName { get; set; }
        public int Client { get; set; }
        public string ClientName { get; set; }
        /// <summary>
        /// All DateTime members are non-nullable, so a missing date becomes DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime zDate { get; set; }
        public DateTime jDate { get; set; }
        public decimal Caseno { get; set; }
        public decimal Express { get; set; }
        public int uid { get; set; }
        public string uName { get; set; }
        public string uDept { get; set; }
        public DateTime AddTime { get; set; }
        public DateTime oDate { get; set; }
        public DateTime ClientTime { get; set; }
        public decimal Tax { get; set; }
        public string exType { get; set; }
        public string exno { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// IsFirst is a byte, so it holds 0 to 255 rather than a true or false value.
        /// </summary>
        public byte IsFirst { get; set; }
        public int RegionId { get; set; }
    }
}
