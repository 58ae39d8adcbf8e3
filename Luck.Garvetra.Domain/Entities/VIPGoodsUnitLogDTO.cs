/*
 * Pairs a string array, UnitList, with one IsEnable value.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    public class VIPGoodsUnitLogDTO
    {
        public string[] UnitList { get; set; }
        public int IsEnable { get; set; }
    }
}
