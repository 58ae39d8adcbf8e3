namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 获取授权方帐号基本信息的返回
    /// </summary>
    public class MPAuthorizerInfoResultDto
    {
        /// <summary>
        /// Only authorizer_info is read; other reply fields are dropped when the reply is
        /// deserialized.
        /// </summary>
        public MPAuthorizerInfoDto authorizer_info { get; set; }
    }
}
