namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 回复菜单跳转事件
    /// </summary>
    public class Send_View : Send_Msg
    {
        /// <summary>
        /// Adds Event and EventKey to the shared reply fields.
        /// </summary>
        public string Event { get; set; }
        public string EventKey { get; set; }
    }
}
