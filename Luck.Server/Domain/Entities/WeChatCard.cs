using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 微信卡卷配置表
    /// </summary>
    public class WeChatCard : EntityBase
    {
        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// Logo图片的URL地址
        /// </summary>
        public string logo_url { get; set; }
        /// <summary>
        /// 商户名称
        /// </summary>
        public string brand_name { get; set; }
        /// <summary>
        /// 卡券背景图
        /// </summary>
        public string background_pic_url { get; set; }
        /// <summary>
        /// 卡券的颜色
        /// </summary>
        public string color { get; set; }
        /// <summary>
        /// 卡券使用提醒
        /// </summary>
        public string notice { get; set; }
        /// <summary>
        /// 卡券权益
        /// </summary>
        public string prerogative { get; set; }
        /// <summary>
        /// 简介描述
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 特色说明图文
        /// </summary>
        public string text_image_list { get; set; }
        /// <summary>
        /// 客服电话
        /// </summary>
        public string service_phone { get; set; }
        /// <summary>
        /// 营业信息
        /// </summary>
        public string business_service { get; set; }
        /// <summary>
        /// 码型
        /// </summary>
        public string code_type { get; set; }
        /// <summary>
        /// 限制条件
        /// </summary>
        public string required_form { get; set; }
        /// <summary>
        /// 非必填限制条件
        /// </summary>
        public string optional_form { get; set; }
        /// <summary>
        /// 是否可分享
        /// </summary>
        public byte can_share { get; set; }
        /// <summary>
        /// 是否把积分迁移到微信会员卡
        /// </summary>
        public byte supply_bonus { get; set; }
        /// <summary>
        /// 是否把储值迁移到微信会员卡
        /// </summary>
        public byte supply_balance { get; set; }
        /// <summary>
        /// 自定义字段1
        /// </summary>
        public string custom_field1 { get; set; }
        /// <summary>
        /// 自定义字段2
        /// </summary>
        public string custom_field2 { get; set; }
        /// <summary>
        /// 会员卡中部居中的按钮
        /// </summary>
        public string center_title { get; set; }
        /// <summary>
        /// 会员卡中部居中的按钮副标题
        /// </summary>
        public string center_sub_title { get; set; }
        /// <summary>
        /// 点击跳转的目标链接
        /// </summary>
        public string center_url { get; set; }
        /// <summary>
        /// 优惠券入口跳转外链的名称
        /// </summary>
        public string promotion_url_name { get; set; }
        /// <summary>
        /// 优惠券入口跳转外链的地址链接
        /// </summary>
        public string promotion_url { get; set; }
        /// <summary>
        /// 优惠券入口跳转外链的小字描述
        /// </summary>
        public string promotion_url_sub_title { get; set; }
        /// <summary>
        /// 自定义入口跳转外链的入口名字
        /// </summary>
        public string custom_url_name { get; set; }
        /// <summary>
        /// 自定义入口外跳转外链的地址
        /// </summary>
        public string custom_url { get; set; }
        /// <summary>
        /// 自定义入口跳转外链的小字描述
        /// </summary>
        public string custom_url_sub_title { get; set; }
        /// <summary>
        /// 点击跳转的目标链接
        /// </summary>
        public string custom_cell1_name { get; set; }
        /// <summary>
        /// 点击跳转的目标链接
        /// </summary>
        public string custom_cell1_url { get; set; }
        /// <summary>
        /// 会员卡的小字描述
        /// </summary>
        public string custom_cell1_tips { get; set; }
        /// <summary>
        /// 会员卡的小标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 会员卡的二维码
        /// </summary>
        public string memQRcode { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string card_id { get; set; }
        /// <summary>
        /// 微信的Logo图片的URL地址
        /// </summary>
        public string ulogo_url { get; set; }
        /// <summary>
        /// 微信的卡卷背景图
        /// </summary>
        public string ubackground_pic_url { get; set; }
    }
}
