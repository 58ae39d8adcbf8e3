using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Staff account; ConsumePayChannel and RechargePayChannel limit the payment choices this user
    /// sees.
    /// </summary>
    public class Master: GarvetraEntityBase
    {
        /// <summary>
        /// 员工姓名
        /// </summary>
        public  string UserName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 登录账号
        /// </summary>
        public string  UserAccount { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        ///  住址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        ///  登陆状态
        /// </summary>
        public int State{ get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 角色表ID
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 短信管理中是否启用
        /// </summary>
        public int IsSMS { get; set; }
        /// <summary>
        /// 设置语音  1启用语音 0 不启用语音
        /// </summary>
        public int IsVoice { get; set; }

        /// <summary>
        /// 是否开启计时语音播报 1为启用
        /// </summary>
        public int IsProgram { get; set; }

        /// <summary>
        /// 保存该员工可以看到的结账方式
        /// </summary>
        public string ConsumePayChannel { get; set; }

        /// <summary>
        /// 保存该员工可以看到的短信消息方式
        /// </summary>
        public string RechargePayChannel { get; set; }
        // 商户内码
        public string MerchantShopNum { get; set; }

        /// <summary>
        /// 可否登录的标志 1：能 2：不能
        /// </summary>
        public int? CanLogin { get; set; }
        /// <summary>
        /// Data-scope setting for this staff member, default 1.
        /// </summary>
        public int ManageDataType { get; set; } = 1;

    }
}
