namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 授权方认证类型（-1 为未认证）
    /// </summary>
    public class VerifyTypeInfoDto
    {
        public int id { get; set; }
    }
}
