/*
 * Maps an IP range, given both as long integers and as text, to a province, city, area, address
 * and operator.
 */
namespace Luck.Server.Domain.Entities
{
    public class LuckIPInfo
    {
        public long IpIntStart { get; set; }
        public long IpIntEnd { get; set; }
        public string IpStart { get; set; }
        public string IpEnd { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Area { get; set; }
        public string Address { get; set; }
        public string Operator { get; set; }
    }
}
