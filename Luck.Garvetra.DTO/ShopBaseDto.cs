using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 连锁店简单修改对象
    /// </summary>
    public class ShopBaseDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商店名称
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9_\u4e00-\u9fff]+$", ErrorMessage = "店铺名称必须是字母,数字,汉字,下划线")]
        public string ShopName { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 店面图
        /// </summary>
        public string DoorPhoto { get; set; }
        /// <summary>
        /// 是否为总店
        /// </summary>
        public int IsMasterShop { get; set; }
        /// <summary>
        /// 是否需要盘点
        /// </summary>
        public int isInventory { get; set; } = 1;
    }
}
