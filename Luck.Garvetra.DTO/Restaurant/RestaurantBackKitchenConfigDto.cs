using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Restaurant
{
    /// <summary>
    /// 餐饮后厨配置对象
    /// </summary>
    public class RestaurantBackKitchenConfigDto
    {
        /// <summary>
        /// 商户配置数据ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 设置账单号规则
        /// </summary>
        public int RulesOrderNo { get; set; }
        /// <summary>
        /// 账单号规则前缀
        /// </summary>
        public string RulesOrderNoStart { get; set; }
        /// <summary>
        /// 开启餐饮先付后吃（false:关闭/true:开启）
        /// </summary>
        public int EatForPay { get; set; }
        /// <summary>
        /// 开启餐饮叫号模式（false:关闭/true:开启）
        /// </summary>
        public int CallNo { get; set; }
        /// <summary>
        /// 开启自动接单（false:关闭/true:开启）
        /// </summary>
        public int AutoReceive { get; set; }
        /// <summary>
        /// 餐厅模式（1:堂食和外卖模式/2:外卖快餐模式）
        /// </summary>
        public int DiningMode { get; set; }
        /// <summary>
        /// 开启自动接单打印（1：关闭/2:开启）
        /// </summary>
        public int AutoReceivePrint { get; set; }
        /// <summary>
        /// 后厨打印设备配置列表
        /// </summary>
        public List<BackKitchenPrintConfigDto> BackKitchenPrintList { get; set; }
    }

    /// <summary>
    /// 后厨打印设备配置对象
    /// </summary>
    public class BackKitchenPrintConfigDto
    {
        /// <summary>
        /// 后厨打印配置ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 设备ID
        /// </summary>
        public string EquipmentID { get; set; }
        /// <summary>
        /// 打印份数
        /// </summary>
        public int Quanity { get; set; }
        /// <summary>
        /// 厨房分类打印
        /// </summary>
        public string PrinterClassIDs { get; set; }
        /// <summary>
        /// 打印方式（1：账单打印/2：商品依次打印）
        /// </summary>
        public int PrinterMode { get; set; }
    }
}
