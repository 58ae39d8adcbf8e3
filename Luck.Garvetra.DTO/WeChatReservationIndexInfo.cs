using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Home page data for the WeChat booking page: the shop, the shop's booking settings and the
    /// image domain. Image paths elsewhere are joined to ImageDomain.
    /// </summary>
    public class WeChatReservationIndexInfo
    {
        /// <summary>
        /// Shop entity passed as it is, so every column it holds goes out with this object.
        /// </summary>
        public ShopInfo shopInfo { get; set; }
        /// <summary>
        /// 计费方式
        /// </summary>
        public int BillMode { get; set; }
        //排版风格
        public int TypesettingStyle { get; set; }
        /// <summary>
        /// 是否开启员工称谓
        /// </summary>
        public int IsStaffAppointment { get; set; }
        /// <summary>
        /// 图片域名
        /// </summary>
        public string ImageDomain { get; set; }
        /// <summary>
        /// 员工称谓
        /// </summary>
        public string StaffAppellation { set; get; }
        /// <summary>
        /// 服务项目方式
        /// </summary>
        public int IsAllowNoProject { get; set; }
        /// <summary>
        /// 时间预约间隔
        /// </summary>
        public int TimeInterval { get; set; }
        /// <summary>
        /// 可约次数
        /// </summary>
        public int AvailableTimes { get; set; }

        /// <summary>
        /// 软件板块排序json
        /// </summary>
        public string SoftModuleJson { get; set; }

        /// <summary>
        /// banner图
        /// </summary>
        public string Banner { get; set; }
    }
}
