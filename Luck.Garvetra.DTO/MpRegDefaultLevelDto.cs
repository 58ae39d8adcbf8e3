/*
 * Holds one membership level's Id together with its SaleMoney amount as a decimal.
 */
using Luck.Server.DTO;


namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 公众号注册默认会员等级传输对像
    /// </summary>
    public class MpRegDefaultLevelDto
    {
        public string Id { get; set; }
        public decimal SaleMoney { get; set; }

    }
}
