using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    // <summary>
    // 微信优惠券
    // </summary>
    public class WxCardTicket : EntityBase<string>
    {
        /// <summary>
        /// 卡券的商户logo
        /// </summary>
        public string logo_url { get; set; }
        /// <summary>
        /// 1、CODE_TYPE_TEXT，文本；
        /// 2、CODE_TYPE_BARCODE，一维码
        /// 3、CODE_TYPE_QRCODE，二维码；
        /// 4、CODE_TYPE_ONLY_QRCODE,二维码无code显示；
        /// 5、CODE_TYPE_ONLY_BARCODE,一维码无code显示；
        /// 6、CODE_TYPE_NONE，不显示code和条形码类型
        /// </summary>
        public string code_type { get; set; }
        /// <summary>
        /// brand_name has no stated limit here, unlike notice and description, so any length check
        /// must come from outside this class.
        /// </summary>
        public string brand_name { get; set; }
        /// <summary>
        /// 卡券名
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 券颜色。按色彩规范标注填写Color010-Color100
        /// </summary>
        public string color { get; set; }
        /// <summary>
        /// 卡券使用提醒，字数上限为16个汉字
        /// </summary>
        public string notice { get; set; }
        /// <summary>
        /// 卡券使用说明，字数上限为1024个汉字
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 不存储
        /// </summary>
        public string icon_url_list { get; set; }
        /// <summary>
        /// 卡券支持的服务
        /// </summary>
        public string business_service { get; set; }
        /// <summary>
        /// 客服电话。
        /// </summary>
        public string service_phone { get; set; }
        /// <summary>
        /// custom_url_name and custom_url_sub_title are the label and hint shown with custom_url,
        /// so they should be kept in step with it.
        /// </summary>
        public string custom_url_name { get; set; }
        /// <summary>
        /// An empty or null subtitle is allowed, because nothing in this class requires a value.
        /// </summary>
        public string custom_url_sub_title { get; set; }
        /// <summary>
        /// 开发者跳转外链url，仅能添加1个外链url，可使用变量映射。
        /// </summary>
        public string custom_url { get; set; }
        /// <summary>
        /// The three promotion_url fields form one group: a name, a subtitle and a link.
        /// </summary>
        public string promotion_url_name { get; set; }
        /// <summary>
        /// The promotion subtitle has no length check in this class.
        /// </summary>
        public string promotion_url_sub_title { get; set; }
        /// <summary>
        /// promotion_url is stored as given; the class does not check its format.
        /// </summary>
        public string promotion_url { get; set; }
        /// <summary>
        /// 可否转赠,0:不可转赠；1:可转赠
        /// </summary>
        public int can_give_friend { get; set; }
        /// <summary>
        /// 优惠券中二维码存储路径
        /// </summary>
        public string QrCodeAddress { get; set; }
        /// <summary>
        /// CreateTime and UpdateTime are long timestamps, so ordering by them works numerically.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// UpdateTime is not refreshed automatically by this class; whoever saves the row must set
        /// it.
        /// </summary>
        public long UpdateTime { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public int IsDelete { get; set; }
        /// <summary>
        /// VolumeID is a string key; CardTicketUseLog stores a VolumeID string of the same kind.
        /// </summary>
        public string VolumeID { get; set; }
        /// <summary>
        /// CompID scopes the coupon to one account.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 微信Card_ID
        /// </summary>
        public string card_id { get; set; }
        /// <summary>
        /// 创建卡券的门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 微信返回的Logo
        /// </summary>
        public string ulogo_url { get; set; }
        /// <summary>
        /// 微信返回的图标
        /// </summary>
        public string uicon_url_list { get; set; }

        /// <summary>
        /// The property is named Abstract, which is a C# keyword; it compiles only because of the
        /// capital A, so renaming it to lower case would break the build.
        /// </summary>
        public string Abstract { get; set; }
    }
}
