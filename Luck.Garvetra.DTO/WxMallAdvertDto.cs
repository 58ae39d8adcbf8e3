/*
 * Holds one advertising image: its name, its URL, an int Sort order and a remark.
 */
using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 广告图输出对像
    /// </summary>
    public class WxMallAdvertDto
    {
        public string Id { get; set; }
        public string ImgName { get; set; }
        public string ImgUrl { get; set; }
        public int Sort { get; set; }
        public string Remark { get; set; }
    }
}
