using System.ComponentModel.DataAnnotations;
using Luck.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 员工信息表
    /// </summary>	
    public class StaffInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 提成方案ID
        /// </summary>
        public string ClassID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile { set; get; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { set; get; }
        /// <summary>
        /// 是否允许登录会都管理|0|不允许|1允许  暂时用不到
        /// </summary>
        public int IsReg { set; get; }
        /// <summary>
        /// 是否销售|0|否|1是
        /// </summary>
        public int IsSales { set; get; }
        /// <summary>
        /// 是否收银|0|否|1是
        /// </summary>
        public int IsPay { set; get; }
        /// <summary>
        /// 是否计算提成|0|否|1是
        /// </summary>
        public int IsCount { set; get; }
        /// <summary>
        /// 是否共享提成0不共享1共享
        /// </summary>
		public byte IsCombo { get; set; }
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 按小时计算|0|否|1是
        /// </summary>
        public int IsOils { get; set; }
        /// <summary>
        /// 性别 0女1男
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 微信openid
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 到会员下后，会员助教所属那个员工的userid
        /// </summary>
        public string AscriptionUserID { get; set; }

        /// <summary>
        /// 划卡提成类型 攻钟|角色划卡|匹配助教|匹配导师
        /// </summary>
        public string AutomaticCommissionType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Described { get; set; }
    }
}
