/*
 * Holds a custom reminder definition and the row shapes for three kinds of reminder results:
 * members, stock and orders. Only CustomRemindDto has validation attributes. The result rows keep
 * most numeric values, such as points, stock count and average price, as strings, use decimal for
 * money amounts and use int for order quantity.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    public class CustomRemindDto
    {
        public string Id { get; set; }
        [Required(ErrorMessage = "必须填写提现类型")]
        public int RemindType { get; set; }

        /// <summary>
        /// Title must be non-blank and use only ASCII letters, digits, underscore or CJK
        /// ideographs. "生日提醒_1" passes and "VIP reminder" fails on the space.
        /// </summary>
        [Required(ErrorMessage = "必须填写标题") ,RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$", ErrorMessage = "标题必须是字母,数字,汉字,下划线")]
        public string Title { get; set; }

        [Required(ErrorMessage = "必须填写提醒方式")]
        public long RemindMode { get; set; }
        /// <summary>
        /// Conditions and RemindValue are free strings with no validation, so their format is set
        /// only by the code that reads them.
        /// </summary>
        public string Conditions { get; set; }
        public string RemindValue { get; set; }
    }

    public class RemingMember
    {
        public string  CardID { get; set; }
        public string  CardName { get; set; }
        public string  Sex { get; set; }
        public string  Mobile { get; set; }
        public string  LevelName { get; set; }
        public decimal  Money { get; set; }
        public string  Point { get; set; }
        public string  TotalPay { get; set; }
        public string  TotalBuy { get; set; }
        public string  TotalPoint { get; set; }
        public string  TotalCount { get; set; }
        public string  PassDate { get; set; }
        public string  RemainingCount { get; set; }
    }

    public class RemingStock
    {
        public string  ShopName { get; set; }
        public string  GoodsCode { get; set; }
        public string  GoodsName { get; set; }
        public string  NameCode { get; set; }
        public string  AveragePrice { get; set; }
        public string  StockNum { get; set; }
        public string  SpecsDetail { get; set; }
    }

    public class RemingOrder
    {
        public string  Id { get; set; }
        public string  BillCode { get; set; }
        public string  CardID { get; set; }
        public string  CardName { get; set; }
        public string  CreateTime { get; set; }
        public decimal  DiscountMoney { get; set; }
        public int  TotalNum { get; set; }
        public decimal  CashPay { get; set; }
        public decimal  MoneyPay { get; set; }
        public decimal  PointPay { get; set; }
        public decimal  UnionPay { get; set; }
        public decimal  AliPay { get; set; }
        public decimal  WechatPay { get; set; }
    }
}
