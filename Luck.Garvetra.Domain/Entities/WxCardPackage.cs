using Luck.Common.Core;
using SqlSugar;
using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信会员卡设计
    /// </summary>
    public class WxCardPackage : EntityBase<string>
    {
        /// <summary>
        /// CompID ties this card design to one account; the other fields are stored as given.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// logo_url为商户Logo。长度不超过511字节，限制为正方形图片。必须通过【微信认可的URL】接口生成域名白名单的图片URL
        /// </summary>
        public string logo_url { get; set; }
        /// <summary>
        /// 长度不超过36字节
        /// </summary>
        public string brand_name { get; set; }
        /// <summary>
        /// background_pic_url卡券背景图片，可不传，默认当卡券颜色设置为none时，必传背景图片，长度不超过511字节，必须通过【微信认可的URL】接口生
        /// </summary>
        public string background_pic_url { get; set; }
        /// <summary>
        /// 默认为Color010，Color020，Color030，Color040，Color050，Color060，Color070
        /// 1、如果card_color不传，则取后台设置的值。
        /// 2、如果传了无效的颜色，则使用后台设置的值。
        /// </summary>
        public string color { get; set; }
        /// <summary>
        /// 长度不超过36字节
        /// </summary>
        public string notice { get; set; }
        /// <summary>
        /// 长度限制为6-15字节，不超过15字节（5个汉字）
        /// </summary>
        public string prerogative { get; set; }
        /// <summary>
        /// 长度不超过3072字节，前后台(wx3.qq.com)都展示，尽量精简，排版可调整
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// text_image_list is a single string, so any list of text and image entries is held in
        /// serialized form and must be parsed by the reader.
        /// </summary>
        public string text_image_list { get; set; }
        /// <summary>
        /// 门店电话
        /// </summary>
        public string service_phone { get; set; }
        /// <summary>
        /// 营业时间，字符串类型，String(8)，第一位为营业时间类型：0: "每天都营业" 营业负责人没写营业时间。1: "周末营业；2: "周一至周五营业"；3: 固定营业日，每天营业时间不全相同（针对营业负责人写的情况，便于招财话术脚本返回比较准确的信息）。接下来7位分别代表周一至周日是否营业，0为不营业，1为营业。填充8位，全0的最后一位补1即可，每周不营业的话前端默认展示周日不营业。
        /// </summary>
        public string business_service { get; set; }
        /// <summary>
        /// DE:直接展示code(注意:团购券、优惠券类型会报错)，TXT:展示自定义码
        /// </summary>
        public string code_type { get; set; }
        /// <summary>
        /// 必填信息字段，用英文逗号隔开。会员卡可用的信息字段有NAME，MOBILE
        /// </summary>
        public string required_form { get; set; }
        /// <summary>
        /// 可选信息字段，用英文逗号隔开。会员卡可用的信息字段有BIRTHDAY
        /// </summary>
        public string optional_form { get; set; }
        /// <summary>
        ///  1为可分享; 0为不可分享。
        /// </summary>
        public int can_share { get; set; }
        /// <summary>
        /// supply_bonus is nullable, so null means no value was set, which is distinct from 0.
        /// </summary>
        public int? supply_bonus { get; set; }
        /// <summary>
        /// supply_balance is nullable like supply_bonus, so null and 0 must be handled as different
        /// states.
        /// </summary>
        public int? supply_balance { get; set; }
        /// <summary>
        /// 激活时需要的积分
        /// </summary>
        public string custom_field1 { get; set; }
        /// <summary>
        /// 成长值
        /// </summary>
        public string custom_field2 { get; set; }
        /// <summary>
        /// 自定义跳转外链的入口名字。长度不超过墨刀字节，总配置长度不可超过1024字节
        /// </summary>
        public string center_title { get; set; }
        /// <summary>
        /// 显示在入口下方的提示语，长度不超过18字节，
        /// </summary>
        public string center_sub_title { get; set; }
        /// <summary>
        /// 自定义跳转的URL。
        /// </summary>
        public string center_url { get; set; }
        /// <summary>
        /// 营销场景的自定义入口名称。长度不超过墨刀字节，总配置长度不可超过1024字节
        /// </summary>
        public string promotion_url_name { get; set; }
        /// <summary>
        /// 入口跳转外链的地址链接
        /// </summary>
        public string promotion_url { get; set; }
        /// <summary>
        /// 显示在营销入口下方的提示语，长度不超过18字节
        /// </summary>
        public string promotion_url_sub_title { get; set; }
        /// <summary>
        /// 自定义跳转外链的入口名字
        /// </summary>
        public string custom_url_name { get; set; }
        /// <summary>
        /// 入口跳转外链的地址链接
        /// </summary>
        public string custom_url { get; set; }
        /// <summary>
        /// 显示在入口下方的提示语
        /// </summary>
        public string custom_url_sub_title { get; set; }
        /// <summary>
        /// 自定义Cell名称。出现场景：分享得奖赞或分享得余额使用，点击卡券详情时出现。字数上限为18个汉字
        /// </summary>
        public string custom_cell1_name { get; set; }
        /// <summary>
        /// 自定义Cell跳转外链的地址链接，字数上限为128，必须是微信朋友圈域名(mp.weixin.qq.com)才能点击跳转
        /// </summary>
        public string custom_cell1_url { get; set; }
        /// <summary>
        /// 自定义cell右侧引导文案，字数上限为6个汉字。
        /// </summary>
        public string custom_cell1_tips { get; set; }
        /// <summary>
        /// title has no length rule here; the byte limits in the neighbouring comments apply only
        /// to the fields they annotate.
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// memQRcode is stored as a plain string with no format enforced by this class.
        /// </summary>
        public string memQRcode { get; set; }
        /// <summary>
        /// 微信服务器返回的对应于此会员卡的会员卡id
        /// </summary>
        public string card_id { get; set; }
        /// <summary>
        /// 微信服务器返回的对应于此logo图片URL
        /// </summary>
        public string ulogo_url { get; set; }
        /// <summary>
        /// 微信服务器返回的对应于此会员卡背景URL
        /// </summary>
        public string ubackground_pic_url { get; set; }
    }
}
