namespace Luck.Server.Domain.Entities.BraneTia
{
    //会员活动不执行触发通知类型(选值中枚举：BraneTia_ActivityType)
    public class BraneTia_Activity : BraneTiaEntityBase
    {
        /// <summary>
        /// 活动类型，触发响应方式(所有枚举类型：BraneTia_ActivityType)
        /// </summary>
        public byte ActType { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActName { get; set; }

        /// <summary>
        /// 活动时间区间
        /// </summary>
        public string ActTime { get; set; }

        /// <summary>
        /// 活动内容周期，如每周几，每月几号
        /// </summary>
        public string ActInfo { get; set; }

        /// <summary>
        /// 执行内容加分方案加价百分没有填
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// Every activity is scoped to one company and one shop. IsShared decides whether other
        /// shops of the same company can see it.
        /// </summary>
        public int CompID { get; set; }
        public string ShopID { get; set; }

        /// <summary>
        /// 门店共享
        /// </summary>
        public byte IsShared { get; set; }
    }
}
