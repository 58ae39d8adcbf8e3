/*
 * Extends ConsumeOrderInputDto with a status, logistics way and postage amount.
 */
namespace Luck.Garvetra.DTO
{
    public class WxConsumeOrderInputDto:ConsumeOrderInputDto
    {
        public int Status { get; set; }

        public int LogisticsWay { get; set; }

        public decimal Postage { get; set; }
    }
}
