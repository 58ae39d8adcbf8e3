using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 连锁店修改对象
    /// </summary>
    public class ShopInfoBaseDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Required]
        public string ShopName { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9_\u4e00-\u9fff]+$", ErrorMessage = "联系人必须是字母,数字,汉字,下划线")]
        public string LinkMan { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        [Required]
        [RegularExpression("^[0-9\\-]{3,20}$", ErrorMessage = "联系电话不正确")]
        public string LinkMobile { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 门店图片
        /// </summary>
        public string DoorPhoto { get; set; }
        /// <summary>
        /// 地图经度
        /// </summary>
        public decimal Lng { get; set; }
        /// <summary>
        /// 地图纬度
        /// </summary>
        public decimal Lat { get; set; }
    }
}
