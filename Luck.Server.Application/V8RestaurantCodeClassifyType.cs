namespace Luck.Server.Application
{
    /// <summary>
    /// 点餐二维码池的类别（tbl_v8_restaurant_code.Classify：0 为预先生成、解绑后回收的普通码）
    /// </summary>
    public enum V8RestaurantCodeClassifyType
    {
        Normal = 0
    }
}
