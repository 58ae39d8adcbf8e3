using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员注册Dtos
    /// </summary>
    public class WxMemCardInputDto
    {
        /// <summary>
        /// 微信openid
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 微信unionid
        /// </summary>
        public string UnionID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 注册推荐人
        /// </summary>
        public string Referer { get; set; }

        /// <summary>
        /// 等级ID
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 分享会员ID
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 渠道类型   0 小程序    1 微商城    2微会员
        /// </summary>
        public int AppType { get; set; }
        /// <summary>
        /// 自定义表单数据
        /// </summary>
        public List<FieldItemDto> FieldData { get; set; }
    }
}
