/*
 * Holds a company's referral settings as eight fixed decimal properties, Level1 to Level8, rather
 * than a list, so the class itself fixes the number of levels.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 推荐设置 (sys_referer_config) of a company.
    /// </summary>
    public class SysRefererConfig : GarvetraCreateEntityBase
    {
        public int CkLevel { get; set; }
        public decimal Level1 { get; set; }
        public decimal Level2 { get; set; }
        public decimal Level3 { get; set; }
        public decimal Level4 { get; set; }
        public decimal Level5 { get; set; }
        public decimal Level6 { get; set; }
        public decimal Level7 { get; set; }
        public decimal Level8 { get; set; }
        public byte Recommendedway { get; set; }
    }
}
