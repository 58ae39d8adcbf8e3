using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>OrderType of a card sale order (tbl_selling_card_order) for a card activated by its member.</summary>
    public enum BillInOutTypeEnum
    {
        VIP卡激活 = (int)OrderTypeEnum.SellingCard
    }
}
