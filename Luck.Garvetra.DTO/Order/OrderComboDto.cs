/*
 * Carries one combo goods list entry (id, goods code and name), with no logic.
 */
namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 获取组合商品列表
    /// </summary>
    public class OrderComboDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }

        public string GoodsName { get; set; }
    }
}
