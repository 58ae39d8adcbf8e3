namespace Luck.Weixin.DTO
{
    /// <summary>
    /// jsapi_ticket / wx_card 票据接口的返回
    /// </summary>
    public class JSAPITicketDto
    {
        public string errmsg { get; set; }
        public string ticket { get; set; }
        public int expires_in { get; set; }
    }
}
