/*
 * Holds the default self-registration level's id, with its decimal StartValue and SaleMoney.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 自助注册默认等级
    /// </summary>
    public class MemRegDefaultLevelDto
    {
        public string Id { get; set; }
        public decimal StartValue { get; set; }
        public decimal SaleMoney { get; set; }
    }
}
