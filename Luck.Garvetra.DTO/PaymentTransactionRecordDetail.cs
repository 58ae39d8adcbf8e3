/*
 * Carries one payment transaction row: company, merchant code and terminal, shop, order and flow
 * numbers, payment type and mode, fee and rate, times, return and error codes, operate type and
 * buyer.
 */
namespace Luck.Garvetra.DTO
{
    public class PaymentTransactionRecordDetail
    {

        public int CompID { get; set; }

        public string CompName { get; set; }

        public string MerchantCode { get; set; }

        public string TerminalID { get; set; }

        public string ShopID { get; set; }
        public string ShopName { get; set; }

        public string OrderCode { get; set; }

        public string FlowNo { get; set; }

        /// <summary>
        /// The amount, fee and fee rate are strings rather than numbers, so any arithmetic needs
        /// parsing first.
        /// </summary>
        public string StrAmmount { get; set; }

        public string PayType { get; set; }

        /// <summary>
        /// PayMode is an int while PayType is a string, and both are kept.
        /// </summary>
        public int PayMode { get; set; }

        public string PayFee { get; set; }

        public string FeeRate { get; set; }

        public string CreateTime { get; set; }

        public string PayTime { get; set; }

        public string ReturnCode { get; set; }

        public string DetailErrorCode { get; set; }

        public string DetailErrorDesc { get; set; }

        public int OperateType { get; set; }

        public string BuyerName { get; set; }
    }
}
