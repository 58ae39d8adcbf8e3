/*
 * One cart line for a member: a goods item, its quantity, its total price and a gift flag, scoped
 * to a company.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_ShoppingCart : BraneTiaEntityBase
    {
        /// <summary>
        /// The owning member is recorded twice, by MemID and by CardID.
        /// </summary>
        public string MemID { get; set; }
        public string CardID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalMoney { get; set; }

        public int CompID { get; set; }

        /// <summary>
        /// 是否赠送
        /// </summary>
        public byte IsGift { get; set; }
    }
}
