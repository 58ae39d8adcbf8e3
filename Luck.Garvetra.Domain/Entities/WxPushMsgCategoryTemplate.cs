using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信发送模板消息-个人帐号分类模板表
    /// </summary>
    public class WxPushMsgCategoryTemplate
    {
        /// <summary>
        /// 主键guid
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 分类模板描述key，自定义
        /// </summary>
        public string temp_key { get; set; }
        /// <summary>
        /// 分类模板id
        /// </summary>
        public string temp_code { get; set; }
        /// <summary>
        /// 分类模板名称
        /// </summary>
        public string temp_name { get; set; }
        /// <summary>
        /// 审核状态 1开启 2关闭
        /// </summary>
        public int state { get; set; }
        /// <summary>
        /// 绑定状态：0未绑定，1已绑定
        /// </summary>
        public int bind_state { get; set; }
        /// <summary>
        /// 分类模板标题
        /// </summary>
        public string temp_title { get; set; }
        /// <summary>
        /// 公众号id
        /// </summary>
        public int compId { get; set; }
        /// <summary>
        /// 分类模板内容
        /// </summary>
        public string temp_content { get; set; }
        /// <summary>
        /// 子公众号appid
        /// </summary>
        public string authorizer_appid { get; set; }
        /// <summary>
        /// 1、公众号模板
        /// 2、小程序订阅消息模板
        /// </summary>
        public int auth_type { get; set; }
        /// <summary>
        /// 模板的跳转地址
        /// </summary>
        public string jump_url { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        public int sort { get; set; }
    }
}
