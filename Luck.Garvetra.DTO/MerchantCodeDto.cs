/*
 * Holds one merchant code record: channel, merchant code and terminal with its sign key, fee
 * values for WeChat, Alipay, debit and credit cards, the owning agent, and audit and soft-delete
 * fields. Each fee is a decimal, and nothing here checks its range.
 */
namespace Luck.Garvetra.DTO
{
    public class MerchantCodeDto
    {

        public string Id { get; set; }

        public string MerchantName { get; set; }

        public string ChannelType { get; set; }

        public string MerchantCode { get; set; }

        public string MerchantCodeStr { get; set; }

        public string TerminalID { get; set; }

        public string SignKey { get; set; }

        public decimal WeChatFee { get; set; }


        public decimal AlipayFee { get; set; }

        public decimal DebitCardFee { get; set; }


        /// <summary>
        /// DebitCardFeeLimit is a decimal of its own beside DebitCardFee, and no other fee has a
        /// limit field.
        /// </summary>
        public decimal DebitCardFeeLimit { get; set; }


        public decimal CreditCardFee { get; set; }


        public string Remark { get; set; }

        public int AgentID { get; set; }

        public string AgentAccount { get; set; }


        public int IsDelete { get; set; }

        public int CreateUid { get; set; }

        public long CreateTime { get; set; }

        public long ModifyTime { get; set; }


        public int ModifyUid { get; set; }

        public long DeleteTime { get; set; }

        public int DeleteUid { get; set; }




    }

}
