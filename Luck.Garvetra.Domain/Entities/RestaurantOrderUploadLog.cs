using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单上传记录
    /// </summary>	
    public class RestaurantOrderUploadLog
    {
        /// <summary>
        /// Upload record key. It is a string with no generation attribute, so the caller supplies
        /// it. State moves through 0 waiting, 2 uploading, 1 success or 3 failed, and ErrorMsg
        /// explains a failure.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 平台系统订单ID
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 外部渠道ID
        /// </summary>
        public string ChannelTradeNo { get; set; }
        /// <summary>
        /// 上传状态|0|待上传|1|上传成功|2|上传中|3|上传失败
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 错误异常
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public string UploadJson { get; set; }
    }
}
