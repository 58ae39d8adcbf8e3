/*
 * Holds one product's descriptive fields, each typed as a string, including maker, spec,
 * trademark, image addresses and a note.
 */
namespace Luck.Server.DTO
{
  public  class BarCodeOutPutDto
    {
        public string code { get; set; }
        public string goodsName { get; set; }
        public string engName { get; set; }
        public string goodsType { get; set; }
        public string manuName { get; set; }
        public string spec { get; set; }
        public string ycg { get; set; }
        public string trademark { get; set; }
        public string sptmImg { get; set; }
        public string img { get; set; }
        /// <summary>
        /// Price is kept as text, so any arithmetic needs a parse by the caller, and a missing
        /// value stays null rather than zero.
        /// </summary>
        public string price { get; set; }
        public string note { get; set; }

    }
}
