using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain
{
    /// <summary>
    ///回访记录
    /// </summary>
    public class ReturnVisitItem: GarvetraEntityBase
    {
        /// <summary>
        /// 所属回访ID
        /// </summary>
        public string ReturnVisitId { get; set; }
        /// <summary>
        /// 类别：1待办活动回访 2预约回访 3未支付订单 4企业微信回访 5常规回访 6生日回访 7购物券回访
        /// </summary>
        public int Classify { get; set; }

        /// <summary>
        /// 回访内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 回访时间(已完成回访就是实际回访时间,是待回访的任务时间则就是当前快速回访的时间)
        /// </summary>
        public long Time { get; set; }
        /// <summary>
        /// 下次回访时间
        /// </summary>
        public long NextTime { get; set; }
        /// <summary>
        /// 总部会员唯一标识
        /// </summary>
        public string MasterId { get; set; }
        /// <summary>
        /// 会员账号
        /// </summary>
        public string MasterAccount { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }
}
