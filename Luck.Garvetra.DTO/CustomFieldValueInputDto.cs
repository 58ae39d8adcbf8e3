namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 自定义属性值表输入对象
    /// </summary>
    public class CustomFieldValueInputDto
    {
        /// <summary>
        /// 自定义属性ID
        /// </summary>
        public string CustomID { get; set; }
        /// <summary>
        /// 自定义属性类型(1.会员属性,2.单位属性,3.商品进货属性)
        /// </summary>
        public int CustomType { get; set; }
        /// <summary>
        /// 自定义属性值
        /// </summary>
        public string ModelValue { get; set; }
        /// <summary>
        /// 模块ID(会员ID/单位ID/商品进货ID)
        /// </summary>
        public string ModelID { get; set; }
    }
}
