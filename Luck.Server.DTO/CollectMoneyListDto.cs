/*
 * Lists a store with code, position, image, name, address and contact mobile, plus an idx value.
 */
namespace Luck.Server.DTO
{
   public class CollectMoneyListDto
    {
        public int CompID { get; set; }
        public string CompCode { get; set; }
        public decimal longitude { get; set; }
        public decimal latitude { get; set; }
        public string CompImage { get; set; }
        public string CompName { get; set; }
        public string CompAddress { get; set; }
        /// <summary>
        /// idx is the only double here; no code in this type ties it to the decimal coordinates.
        /// </summary>
        public double idx { get; set; }
        public string LinkMobile { get; set; }
    }
}
