/*
 * Holds an order's payment context: bill code, store and shop, order type and source, trade
 * number, pay and channel types, merchant and terminal details, device and serial data, amount,
 * state and error message.
 */
namespace Luck.Server.DTO
{
    public class OrderTempForSms
    {
        public string Id { get; set; }

        public string BillCode { get; set; }

        /// <summary>
        /// CompID is a string here, unlike the int CompID on other types, so matching needs a
        /// conversion.
        /// </summary>
        public string CompID { get; set; }

        public int OrderType { get; set; }

        public long CreateTime { get; set; }

        public string OutTradeNo { get; set; }

        public string PayType { get; set; }

        public string ChannelType { get; set; }

        public string MerchantNo { get; set; }

        public string Terminalid { get; set; }

        public string TerminalTrace { get; set; }

        public string KeyMain { get; set; }

        public int Source { get; set; }

        public string CompCode { get; set; }

        /// <summary>
        /// OrderInfoJson carries the order serialized as text, so readers must deserialize it
        /// themselves.
        /// </summary>
        public string OrderInfoJson { get; set; }

        public string ShopID { get; set; }

        public string MasterID { get; set; }

        public int State { get; set; }

        public string ip { get; set; }

        public string deviceNo { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string SN { get; set; }
        public string machine { get; set; }
        public decimal Money { get; set; }

        public string ErrorMsg { get; set; }
    }
}
