/*
 * Carries three string properties identifying an order: user id, bill code and order ID, named in
 * lower case.
 */
namespace Luck.Garvetra.DTO
{
    public class OrderVoiceDto
    {
        public string userId
        {
            get;
            set;
        }
        public string billCode
        {
            get;
            set;
        }
        /// <summary>
        /// 订单ID
        /// </summary>
        public string orderID
        {
            get;
            set;
        }
    }
}
