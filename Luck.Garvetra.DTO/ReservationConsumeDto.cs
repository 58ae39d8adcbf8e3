using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 全局的暂停计时相关配置
    /// </summary>
    public class ClockStopDelayedInputDto
    {
        /// <summary>
        /// 暂停计时的商品详情ID
        /// </summary>
        public string GoodsTimeDetailID { get; set; }
        /// <summary>
        /// 暂停计时 暂停的时间
        /// </summary>
        public string ClockStopDuration { get; set; }

        /// <summary>
        /// 暂停计时 是否自动恢复
        /// </summary>
        public string IsAutoRecovery { get; set; }
        /// <summary>
        /// 暂停计时 延时结束时间
        /// </summary>
        public string EndTime { get; set; }
    }
    /// <summary>
    /// 暂停计时相关配置（只会有一个GoodsTimeDetailID）
    /// </summary>
    public class ClockStopRecordLogDetailDto
    {
        /// <summary>
        /// 暂停计时日志的ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 暂停计时操作的ID
        /// </summary>
        public string GoodsTimeDetailID { get; set; }
        /// <summary>
        /// 暂停计时的操作开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 暂停计时的结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 暂停计时订单ID
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 暂停计时时间
        /// </summary>
        public int ClockStopDuration { get; set; }

        /// <summary>
        /// 暂停计时是否到期
        /// </summary>
        public int IsOverdue { get; set; }

        /// <summary>
        /// 暂停计时是否自动恢复
        /// </summary>
        public int IsAutoRecovery { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 包厢ID（服务明细时长的包厢信息）
        /// </summary>
        public string RoomID { get; set; }

        /// <summary>
        /// 包厢Name（服务明细时长的包厢信息）
        /// </summary>
        public string RoomName { get; set; }
    }
}
