namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// 会员 属性模板
    /// </summary>
    public class BraneTia_SysTempModel
    {
        /// <summary>
        /// A read model listing the placeholder keys a template type offers.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 模板类型
        /// </summary>
        public string TempName { get; set; }
        public byte TempType { get; set; }
        /// <summary>
        /// All the keys are held together in one string.
        /// </summary>
        public string TempKeys { get; set; }

    }
}
