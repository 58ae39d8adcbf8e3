namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 添加卡券到卡包的参数
    /// </summary>
    public class AddCardDto
    {
        /// <summary>
        /// cardId and cardExt serialize under these exact camel-case names unless serializer
        /// settings change them.
        /// </summary>
        public string cardId { get; set; }
        public string cardExt { get; set; }
    }
}
