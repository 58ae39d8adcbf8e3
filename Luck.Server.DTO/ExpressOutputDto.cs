/*
 * Describes one express company as text: full and short name, phone, image address, site address
 * and a note.
 */
namespace Luck.Server.DTO
{
    /// <summary>
    /// 快递公司列表
    /// </summary>
   public class ExpressOutputDto
    {
        public string expName { get; set; }
        public string simpleName { get; set; }
        public string phone { get; set; }
        public string imgUrl { get; set; }
        public string url { get; set; }
        public string note { get; set; }
    }
}
