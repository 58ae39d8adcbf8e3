/*
 * Defines activity records for input, output, filtering and logging, plus coupon and count-combo
 * gift lines and a shop summary. Gifts follow one pattern, an Is* int beside its amount
 * (IsGiveMoney with GiveMoney, IsGivePoint with GivePoint, IsReduceAmount with ReduceAmount).
 * ActivityInputDto holds gift lists as strings while ActivityOutputDto holds typed lists, and the
 * API and oil inputs take a typed GiveConponJson list. Constructors in ActivityInputDto and
 * ActivityFilterDto set starting values; the other types rely on defaults.
 */
using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class ActivityInputDto
    {
        /// <summary>
        /// Sets AccountType to 0, the same as an int's default, so every new input starts with
        /// AccountType 0.
        /// </summary>
        public ActivityInputDto()
        {
            this.AccountType = 0;
        }
        public string Id { get; set; }
        public string ActName { get; set; }

        public int ActType { get; set; }
        public int AccountType { get; set; }

        public decimal LimitUsedAmount { get; set; }

        public int IsGiveMoney { get; set; }

        public decimal GiveMoney { get; set; }

        public int IsGivePoint { get; set; }

        public decimal GivePoint { get; set; }

        public int IsGiveConpon { get; set; }

        /// <summary>
        /// GiveConpon is one string here, while ActivityOutputDto exposes the same name as
        /// List&lt;ActivityGiveConponDto&gt;, so moving it between the two means converting string
        /// to items and back.
        /// </summary>
        public string GiveConpon { get; set; }

        public int IsReduceAmount { get; set; }

        public decimal ReduceAmount { get; set; }

        public int IsGiveCountCombo { get; set; }
        public string GiveCountCombo { get; set; }




        public int ValidType { get; set; }

        public long ValidStartTime { get; set; }

        public long ValidEndTime { get; set; }

        /// <summary>
        /// ValidDays is a string, not a number, beside the long ValidStartTime and ValidEndTime,
        /// and it is a string in every activity type of this file.
        /// </summary>
        public string ValidDays { get; set; }

        /// <summary>
        /// Each restriction pairs a *Way int with a string (LimitLevelWay with LimitLevel,
        /// LimitShopWay with LimitShop, LimitOilWay with LimitOil, LimitNewLevelWay with
        /// LimitNewLevel); the class does not link a Way to its value.
        /// </summary>
        public int LimitLevelWay { get; set; }
        public string LimitLevel { get; set; }

        public int LimitShopWay { get; set; }
        public string LimitShop { get; set; }

        public int IsEnable { get; set; }

        public int ActIsDouble { get; set; }

        public int SubIsDouble { get; set; }

        public int PointIsDouble { get; set; }

        public int LimitOilWay { get; set; }//限制油品

        public string LimitOil { get; set; }//限制油品 Json存储
        public int LimitNewLevelWay { get; set; }
        public string LimitNewLevel { get; set; }

        /// <summary>
        /// AwardingWay and Awarding exist only in this activity type, not in the output, API or oil
        /// activity types.
        /// </summary>
        public int AwardingWay { get; set; }

        public decimal Awarding { get; set; }

    }

    public class ActivityGiveConponDto
    {
        public string Id { get; set; }

        public int Qty { get; set; }

        public string Name { get; set; }
    }

    public class ActivityGiveCountComboDto
    {
        public string Id { get; set; }

        public string GoodsCode { get; set; }

        public string GoodsName { get; set; }

        public int Qty { get; set; }
    }

    public class RewardGiveConponDto
    {
        public string Id { get; set; }

        public int Qty { get; set; }

        public string Name { get; set; }
        public string Remark { get; set; }
    }

    public class ActivityEnableDto
    {
        public string Id { get; set; }

        public int IsEnable { get; set; }
    }

    /// <summary>
    /// Adds CreateTime and turns GiveConpon and GiveCountCombo into typed lists, but has none of
    /// the level, shop, oil or awarding restrictions that ActivityInputDto carries.
    /// </summary>
    public class ActivityOutputDto
    {

        public string Id { get; set; }

        public string ActName { get; set; }

        public int ActType { get; set; }

        public long CreateTime { get; set; }

        public decimal LimitUsedAmount { get; set; }//消费满足的金额

        public int IsGiveMoney { get; set; }

        public decimal GiveMoney { get; set; }

        public int IsGivePoint { get; set; }

        public decimal GivePoint { get; set; }

        public int IsGiveConpon { get; set; }

        public List<ActivityGiveConponDto> GiveConpon { get; set; }

        public int IsReduceAmount { get; set; }//优惠金额

        public decimal ReduceAmount { get; set; }

        public int IsGiveCountCombo { get; set; }

        public List<ActivityGiveCountComboDto> GiveCountCombo { get; set; }

        public int ValidType { get; set; }

        public long ValidStartTime { get; set; }

        public long ValidEndTime { get; set; }

        public string ValidDays { get; set; }//有效天数

        public int ActIsDouble { get; set; }

        public int SubIsDouble { get; set; }

        public int PointIsDouble { get; set; }

        public int IsEnable { get; set; }

        public int AccountType { get; set; }
    }

    #region 活动相关视图实体

    public class ActivityFilterDto
    {
        /// <summary>
        /// OilID starts as the string "0" rather than null, and IsDaughterCard and AccountType
        /// start at 0, so a filter built without setting them still has a non-null OilID.
        /// </summary>
        public ActivityFilterDto()
        {
            this.OilID = "0";
            this.IsDaughterCard = 0;
            this.AccountType = 0;
        }
        public int ActType { get; set; }
        public int AccountType { get; set; }
        public int IsEnable { get; set; }
        public string MemID { get; set; }
        public string ShopID { get; set; }
        public string OilID { get; set; }

        public int IsDaughterCard { get; set; }
    }

    public class ActivityListFilterDto
    {
        public int ActType { get; set; }

        public string ActName { get; set; }
    }

    /// <summary>
    /// Compared with ActivityInputDto it takes coupons as a typed GiveConponJson list and has no
    /// count-combo, restriction or awarding members.
    /// </summary>
    public class ActivityApiInputDto
    {
        public string Id { get; set; }

        public string ActName { get; set; }

        public int ActType { get; set; }

        public int AccountType { get; set; }

        public decimal LimitUsedAmount { get; set; }

        public int IsGiveMoney { get; set; }

        public decimal GiveMoney { get; set; }

        public int IsGivePoint { get; set; }

        public decimal GivePoint { get; set; }

        public int IsGiveConpon { get; set; }

        public List<ActivityGiveConponDto> GiveConponJson { get; set; }

        public int IsReduceAmount { get; set; }

        public decimal ReduceAmount { get; set; }

        public int ValidType { get; set; }

        public long ValidStartTime { get; set; }

        public long ValidEndTime { get; set; }

        public string ValidDays { get; set; }

        public int IsEnable { get; set; }

        public int ActIsDouble { get; set; }

        public int SubIsDouble { get; set; }

        public int PointIsDouble { get; set; }
    }




    /// <summary>
    /// Like ActivityApiInputDto but with no AccountType and with level, shop and oil restrictions;
    /// LimitOil stays a string while coupons arrive as a typed list.
    /// </summary>
    public class OilActivityInputDto
    {
        public string Id { get; set; }

        public string ActName { get; set; }

        public int ActType { get; set; }

        public decimal LimitUsedAmount { get; set; }

        public int IsGiveMoney { get; set; }

        public decimal GiveMoney { get; set; }

        public int IsGivePoint { get; set; }

        public decimal GivePoint { get; set; }

        public int IsGiveConpon { get; set; }

        public List<ActivityGiveConponDto> GiveConponJson { get; set; }

        public int IsReduceAmount { get; set; }

        public decimal ReduceAmount { get; set; }

        public int ValidType { get; set; }

        public long ValidStartTime { get; set; }

        public long ValidEndTime { get; set; }

        public string ValidDays { get; set; }

        public int LimitLevelWay { get; set; }
        public string LimitLevel { get; set; }

        public int LimitShopWay { get; set; }
        public string LimitShop { get; set; }

        public int IsEnable { get; set; }

        public int ActIsDouble { get; set; }

        public int SubIsDouble { get; set; }

        public int PointIsDouble { get; set; }

        public int LimitOilWay { get; set; }//限制油品

        public string LimitOil { get; set; }//限制油品 Json存储
    }

    public class ShopDetail
    {

        public string Id { get; set; }

        public string ShopName { get; set; }

        public string Address { get; set; }

        public string LinkMobile { get; set; }
    }


    /// <summary>
    /// Ties an order (OrderType, OrderID, BillCode) to a member and card, an activity id and type,
    /// the money and points given, and the shop.
    /// </summary>
    public class ActivityLogOutputDto
    {
        public int OrderType { get; set; }

        public string OrderID { get; set; }

        public string BillCode { get; set; }

        public string MemID { get; set; }

        public string CardID { get; set; }

        public string CardName { get; set; }

        public string ActId { get; set; }

        public int ActType { get; set; }

        public decimal GiveMoney { get; set; }

        public decimal GivePoint { get; set; }

        public string ShopID { get; set; }
    }
    #endregion
}
