/*
 * Gives names to the stored SystemType integers, so their numbers must stay fixed.
 */
namespace Luck.Server.Application
{
    /// <summary>
    /// 企业所用系统（tbl_complist.SystemType；3 为本连锁系统，注册时写入）
    /// </summary>
    public enum CompSystemType
    {
        Restaurant = 0,
        LittleShop = 1,
        Lqb = 2,
        Chain = 3
    }
}
