/*
 * Carries a level id, two decimal amounts (StartValue and SaleMoney) and the int TimeCardQty.
 */
namespace Luck.Garvetra.DTO
{
    public class RegDefaultLevelDto
    {
        public string Id { get; set; }
        public decimal StartValue { get; set; }

        public int TimeCardQty { get; set; }
        public decimal SaleMoney { get; set; }
    }
}
