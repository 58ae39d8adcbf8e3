/*
 * Logs one service platform order event. It holds the sender, target, token and protocol version,
 * app id and name, OpenID, service, spec and order ids, event id, amounts, phone and company code.
 */
using System;

namespace Luck.Server.Domain.Entities
{
    public class WxServicePlatfromOrderLog
    {
        public int Id { get; set; }
        /// <summary>
        /// CreateTime is an int here, unlike the long times elsewhere, so it holds at most
        /// 2,147,483,647.
        /// </summary>
        public int CreateTime { get; set; }
        public int Type { get; set; }
        public int SourceID { get; set; }
        public string SendUser { get; set; }
        public string TargetUser { get; set; }
        public string Token { get; set; }
        public int ProtocolVersion { get; set; }
        public string Appid { get; set; }
        public string AppName { get; set; }
        public string OpenId { get; set; }
        public string ServiceId { get; set; }
        public string SpecId { get; set; }
        public string OrderId { get; set; }
        public int EventId { get; set; }
        /// <summary>
        /// Amount and RefundAmount are ints, so they carry no fraction.
        /// </summary>
        public int Amount { get; set; }
        public int RefundAmount { get; set; }
        public string Phone { get; set; }
        public string CompCode { get; set; }
    }
}
