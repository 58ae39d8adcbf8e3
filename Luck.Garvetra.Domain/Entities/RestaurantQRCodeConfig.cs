using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 二维码点餐设置
    /// </summary>	
    public class RestaurantQRCodeConfig
    {
        /// <summary>
        /// 独有ID
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string QRCodeNumber { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string QRCodePath { get; set; }
        /// <summary>
        /// 0|底部点餐|1|桌位点餐
        /// </summary>
        public int Pattern { get; set; }
        /// <summary>
        /// 桌位点餐下的包间|多选使用“”区分
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 生成方式|0底部码2堂食码
        /// </summary>
        public int GenerateType { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// Operator who created this QR code ordering setting. Like Id, which the database does not
        /// generate, it is set by the caller on insert.
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// Creation time, stored as a long like the other time fields in this model. The caller
        /// sets it together with CreateUid.
        /// </summary>
        public long CreateTime { get; set; }
    }
}
