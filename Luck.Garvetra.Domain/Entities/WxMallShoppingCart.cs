/*
 * Holds one cart line per member and goods ID with a count and a money total; TotalMoney is
 * stored, not computed from Number here.
 */
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城购物车信息表
    /// </summary>
    public class WxMallShoppingCart : EntityBase<string>
    {
        public string MemID { get; set; }
        public string GoodsID { get; set; }
        public int Number { get; set; }
        public decimal TotalMoney { get; set; }
        public int CompID { get; set; }

    }
}
