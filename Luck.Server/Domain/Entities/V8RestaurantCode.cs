/*
 * Stores a table QR code for a shop: company code, shop id, desk number, ordering mode, image path
 * and creation time.
 */
using System;

namespace Luck.Server.Domain.Entities
{
    public class V8RestaurantCode
    {
        public string Id { get; set; }//二维码ID
        public string CompCode { get; set; } //商家代码
        public string ShopId { get; set; }//门店ID
        public string DeskNo { get; set; }//桌台号
        public int Classify { get; set; }//1手机点餐 2台卡点餐
        public string QRCodeUrl { get; set; }//二维码路径
        public Int64 CreateTime { get; set; }//时间
    }
}
