namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信发送模板消息-分类模板-用户订阅记录表
    /// </summary>
    public class WxCategoryTemplateCustomContent
    {
        /// <summary>
        /// 主键guid
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 分类模板id
        /// </summary>
        public string category_temp_id { get; set; }
        /// <summary>
        /// 公众号id
        /// </summary>
        public int compId { get; set; }
        /// <summary>
        /// 订阅的json格式的自定义tonken和子公众号appid
        /// </summary>
        public string content_json { get; set; }
        /// <summary>
        /// 子公众号appid
        /// </summary>
        public string authorizer_appid { get; set; }
        /// <summary>
        /// 1、公众号模板
        /// 2、小程序订阅消息模板
        /// </summary>
        public int auth_type { get; set; }
    }
}
