/*
 * Carries one bank-card payment log row as settable properties with no behaviour: IDs, business
 * info, order and flow numbers, merchant, terminal and sign key, the paid amount, and integer
 * state codes.
 */
namespace Luck.Garvetra.DTO
{
    public class BankCardPayLog
    {

        public long Id { get; set; }

        public int SystemType { get; set; }

        public int OrderType { get; set; }

        public string BusinessInfo { get; set; }

        public string PayFlowNo { get; set; }

        public string PayOrderNo { get; set; }

        /// <summary>
        /// State and PayState are separate ints, and nothing here ties them together, so each must
        /// be set on its own.
        /// </summary>
        public int State { get; set; }     

        /// <summary>
        /// CreateTime and SupplementTime are plain strings with no format enforced here, while
        /// PayMoney is a decimal.
        /// </summary>
        public string CreateTime { get; set; }

        public string PayType { get; set; }



        public string ChannelType { get; set; }


        public string MerchantNo { get; set; }


        public string TerminalID { get; set; }


        public string SignKey { get; set; }


        public string ErrorMsg { get; set; }


        public string CompCode { get; set; }


        public decimal PayMoney { get; set; }


        public string SN { get; set; }


        public string SupplementTime { get; set; }


        public string VoucherNo { get; set; }


        public int BankCardType { get; set; }


        public string OtherData { get; set; }

        public int PayState { get; set; }

    }
}
