/*
 * Identifies a printer by ID, brand model and device code, all strings.
 */
namespace Luck.Server.DTO
{
   public class PrintDevice
    {
        public string ID { get; set; }
        public string BrandModel { get; set; }
        public string DeviceCode { get; set; }
    }
}
