/*
 * Holds the membership card page settings: a background type and value, a MemCenter string, then a
 * title and an int enable value for each section. MemService and MemAcc also carry content
 * strings.
 */
using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    public class WxCardInputDto
    {
        public int BgType { get; set; }
        public string BgValue { get; set; }
        public string MemCenter { get; set; }

        public string MemServiceTitle { get; set; }
        public string MemService { get; set; }
        public int MemServiceEnable { get; set; }

        public string MemAccTitle { get; set; }
        public int MemAccEnable { get; set; }
        public string MemAcc { get; set; }

        public string MemLevlTitle { get; set; }
        public int MemLevlEnable { get; set; }

        public string ShopTitel { get; set; }
        public int ShopEnable { get; set; }

        public string MemGrowthTitle { get; set; }
        public int MemGrowthEnable { get; set; }
    }
}
