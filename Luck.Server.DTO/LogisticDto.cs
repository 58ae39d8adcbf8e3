/*
 * Holds a shipment's express number, express type and contact mobile, all as strings.
 */
namespace Luck.Server.DTO
{
    /// <summary>
    /// 物流信息
    /// </summary>
    public class LogisticDto
    {
        public string ExpressNumber { get; set; }
        public string ExpressType { get; set; }
        public string ExpressMobile { get; set; }
    }
}
