/*
 * Holds location details for an IP address: province, city, address and operator.
 */
namespace Luck.Server.DTO
{
    public class LuckIPInfoDto
    {
        public string Province { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string Operator { get; set; }
    }
}
