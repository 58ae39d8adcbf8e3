using Luck.Server.DTO;

using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 创建会员卡样式输入传输对像dto
    /// </summary>
    public class WxCardPackageCreateDto
    {
        /// <summary>
        /// 商户 logo
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请选择商户logo")]
        public string logo_url { get; set; }

        /// <summary>
        /// 商户名字
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入商户名字")]
        public string brand_name { get; set; }

        /// <summary>
        /// 会员卡背景图片
        /// </summary>
        public string background_pic_url { get; set; }

        /// <summary>
        /// 会员卡标题颜色
        /// </summary>
        public string color { get; set; }

        /// <summary>
        /// 操作提示
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入操作提示")]
        public string notice { get; set; }

        /// <summary>
        /// 特权说明
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入特权说明")]
        public string prerogative { get; set; }

        /// <summary>
        /// 使用须知
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入使用须知")]
        public string description { get; set; }

        /// <summary>
        /// 图文列表
        /// </summary>
        public string text_image_list { get; set; }

        /// <summary>
        /// 客服电话
        /// </summary>
        public string service_phone { get; set; }

        /// <summary>
        /// 营业时间
        /// </summary>
        public string business_service { get; set; }

        /// <summary>
        /// 码型
        /// </summary>
        public string code_type { get; set; }

        /// <summary>
        /// 创建时必填字段
        /// </summary>
        public string required_form { get; set; }

        /// <summary>
        /// 创建时选填字段
        /// </summary>
        public string optional_form { get; set; }

        /// <summary>
        /// 是否分享
        /// </summary>
        public int can_share { get; set; }

        /// <summary>
        /// 领取会员卡接口中的 bonus 字段是否由商户自行更新，请商户自己确保该字段在会员卡内的唯一性。
        /// </summary>
        public int supply_bonus { get; set; }

        /// <summary>
        /// 领取会员卡接口中的 balance 字段是否由商户自行更新，仅线下门店核销时有效。请商户自己确保该字段在会员卡内的唯一性。
        /// </summary>;
        public int supply_balance { get; set; }

        /// <summary>
        /// 储值对接需特别申请。会员卡激活后，用户点击卡券详情页 Banner，进入的页面接入方 URL，以通过设置 URL 跳转进入第三方地址，实现储值等福利功能，该字段可配合 update_user 更新用户储值信息一起使用
        /// </summary>
        public string custom_field1 { get; set; }

        /// <summary>
        /// 储值对接需特别申请。积分点击进入的页面接入方 URL，以通过设置 URL 跳转进入第三方地址，实现积分等福利功能，该字段可配合 update_user 更新用户积分信息一起使用
        /// </summary>
        public string custom_field2 { get; set; }

        /// <summary>
        /// 会员卡中间按钮的标题。
        /// </summary>
        public string center_title { get; set; }

        /// <summary>
        /// 会员卡中间按钮的副标题
        /// </summary>
        public string center_sub_title { get; set; }

        /// <summary>
        /// 会员卡中间按钮的 URL 连接
        /// </summary>
        public string center_url { get; set; }

        /// <summary>
        /// 营销场景的自定义入口名称
        /// </summary>
        public string promotion_url_name { get; set; }

        /// <summary>
        /// 进入会员卡的营销页面45个文字
        /// </summary>
        public string promotion_url { get; set; }

        /// <summary>
        /// 入口右侧提示语，6 个汉字，14 个字符
        /// </summary>
        public string promotion_url_sub_title { get; set; }

        /// <summary>
        /// 会员信息页面入口名称，4 个汉字，16 个字符
        /// </summary>
        public string custom_url_name { get; set; }

        /// <summary>
        /// 会员卡及会员信息页面跳转外链
        /// </summary>
        public string custom_url { get; set; }

        /// <summary>
        /// 入口右侧提示语，6 个汉字，18 个字符
        /// </summary>
        public string custom_url_sub_title { get; set; }

        /// <summary>
        /// 会员信息页面入口名称，4 个汉字，16 个字符
        /// </summary>
        public string custom_cell1_name { get; set; }

        /// <summary>
        /// 会员信息页面跳转外链
        /// </summary>
        public string custom_cell1_url { get; set; }

        /// <summary>
        /// 入口右侧提示语，6 个汉字，18 个字符
        /// </summary>
        public string custom_cell1_tips { get; set; }

        /// <summary>
        /// 卡券标题
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入卡券标题")]
        public string title { get; set; }

        /// <summary>
        /// 会员卡二维码
        /// </summary>
        public string memQRcode { get; set; }

        /// <summary>
        /// 优惠券卡券id
        /// </summary>
        public string card_id { get; set; }

        /// <summary>
        /// 优惠券logo地址
        /// </summary>
        public string ulogo_url { get; set; }

        /// <summary>
        /// 优惠券背景地址
        /// </summary>
        public string ubackground_pic_url { get; set; }
    }

    /// <summary>
    /// 会员卡样式传输对像dto
    /// </summary>
    public class WxCardPackageDto
    {
        /// <summary>
        /// The stored card style. Unlike WxCardPackageCreateDto, only ulogo_url below carries a
        /// Required check, so validation here checks only that property.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商户 logo
        /// </summary>
        public string logo_url { get; set; }

        /// <summary>
        /// 商户名字
        /// </summary>
        public string brand_name { get; set; }

        /// <summary>
        /// 会员卡背景图片
        /// </summary>
        public string background_pic_url { get; set; }

        /// <summary>
        /// 会员卡标题颜色
        /// </summary>
        public string color { get; set; }

        /// <summary>
        /// 操作提示
        /// </summary>
        public string notice { get; set; }

        /// <summary>
        /// 特权说明
        /// </summary>
        public string prerogative { get; set; }

        /// <summary>
        /// 使用须知
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 图文列表
        /// </summary>
        public string text_image_list { get; set; }

        /// <summary>
        /// 客服电话
        /// </summary>
        public string service_phone { get; set; }

        /// <summary>
        /// 营业时间
        /// </summary>
        public string business_service { get; set; }

        /// <summary>
        /// 码型
        /// </summary>
        public string code_type { get; set; }

        /// <summary>
        /// 创建时必填字段
        /// </summary>
        public string required_form { get; set; }

        /// <summary>
        /// 创建时选填字段
        /// </summary>
        public string optional_form { get; set; }

        /// <summary>
        /// 是否分享
        /// </summary>
        public int can_share { get; set; }

        /// <summary>
        /// 领取会员卡接口中的 bonus 字段是否由商户自行更新，请商户自己确保该字段在会员卡内的唯一性。
        /// </summary>
        public int supply_bonus { get; set; }

        /// <summary>
        /// 领取会员卡接口中的 balance 字段是否由商户自行更新，仅线下门店核销时有效。请商户自己确保该字段在会员卡内的唯一性。
        /// </summary>;
        public int supply_balance { get; set; }

        /// <summary>
        /// 储值对接需特别申请。会员卡激活后，用户点击卡券详情页 Banner，进入的页面接入方 URL，以通过设置 URL 跳转进入第三方地址，实现储值等福利功能，该字段可配合 update_user 更新用户储值信息一起使用
        /// </summary>
        public string custom_field1 { get; set; }

        /// <summary>
        /// 储值对接需特别申请。积分点击进入的页面接入方 URL，以通过设置 URL 跳转进入第三方地址，实现积分等福利功能，该字段可配合 update_user 更新用户积分信息一起使用
        /// </summary>
        public string custom_field2 { get; set; }

        /// <summary>
        /// 会员卡中间按钮的标题。
        /// </summary>
        public string center_title { get; set; }

        /// <summary>
        /// 会员卡中间按钮的副标题
        /// </summary>
        public string center_sub_title { get; set; }

        /// <summary>
        /// 会员卡中间按钮的 URL 连接
        /// </summary>
        public string center_url { get; set; }

        /// <summary>
        /// 营销场景的自定义入口名称
        /// </summary>
        public string promotion_url_name { get; set; }

        /// <summary>
        /// 进入会员卡的营销页面45个文字
        /// </summary>
        public string promotion_url { get; set; }

        /// <summary>
        /// 入口右侧提示语，6 个汉字，14 个字符
        /// </summary>
        public string promotion_url_sub_title { get; set; }

        /// <summary>
        /// 会员信息页面入口名称，4 个汉字，16 个字符
        /// </summary>
        public string custom_url_name { get; set; }

        /// <summary>
        /// 会员卡及会员信息页面跳转外链
        /// </summary>
        public string custom_url { get; set; }

        /// <summary>
        /// 入口右侧提示语，6 个汉字，18 个字符
        /// </summary>
        public string custom_url_sub_title { get; set; }

        /// <summary>
        /// 会员信息页面入口名称，4 个汉字，16 个字符
        /// </summary>
        public string custom_cell1_name { get; set; }

        /// <summary>
        /// 会员信息页面跳转外链
        /// </summary>
        public string custom_cell1_url { get; set; }

        /// <summary>
        /// 入口右侧提示语，6 个汉字，18 个字符
        /// </summary>
        public string custom_cell1_tips { get; set; }

        /// <summary>
        /// 卡券标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 会员卡二维码
        /// </summary>
        public string memQRcode { get; set; }

        /// <summary>
        /// 优惠券卡券id
        /// </summary>
        public string card_id { get; set; }

        /// <summary>
        /// 优惠券logo地址
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "请选择商户logo")]
        public string ulogo_url { get; set; }

        /// <summary>
        /// 优惠券背景地址
        /// </summary>
        public string ubackground_pic_url { get; set; }
    }
}
