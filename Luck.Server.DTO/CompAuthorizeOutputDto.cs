/*
 * Carries an interface key and address for a system type and store type, together with the channel
 * tag.
 */
namespace Luck.Server.DTO
{
    /// <summary>
    /// 加载渠道授权接口 [暂时弃用]
    /// </summary>
   public class CompAuthorizeOutputDto
    {
        public int SystemType { get; set; }
        public string InterfaceKey { get; set; }
        public string InterfaceUrl { get; set; }
        public int CompType { get; set; }
        /// <summary>
        /// 渠道标记
        /// </summary>
        public string AgentTag { get; set; }
    }
}
