/*
 * Captures one login event: client source and version, device brand, model and OS, the IP with its
 * province, city, address and operator, the company and account, and a long creation time.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class LoginLog : EntityBase<string>
    {
        /// <summary>
        /// Source and SourceType are separate int codes whose values are not defined here.
        /// </summary>
        public int Source { get; set; }
        public string VersionNumber { get; set; }
        public string Brand { get; set; }
        public string ModelNumber { get; set; }
        public string OperationSystem { get; set; }
        public string SystemVersion { get; set; }
        public string IPAddress { get; set; }
        public int CompID { get; set; }
        public string LoginAccount { get; set; }
        public long CreateTime { get; set; }
        public string UserAgent { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Operator { get; set; }
        public string SystemType { get; set; }
        public string CompCode { get; set; }
        public int SourceType { get; set; }
    }
}
