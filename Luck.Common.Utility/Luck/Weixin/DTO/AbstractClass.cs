namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 卡券封面摘要
    /// </summary>
    public class AbstractClass
    {
        /// <summary>
        /// Json.NET writes these under their exact names, so renaming a property changes the field
        /// name.
        /// </summary>
        public string Abstract { get; set; }
        public string icon_url_list { get; set; }
    }
}
