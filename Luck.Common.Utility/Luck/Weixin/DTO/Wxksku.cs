namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 卡券库存
    /// </summary>
    public class Wxksku
    {
        public int quantity { get; set; }
    }
}
