/*
 * Groups an agent's client download and cashier update addresses with an ID, account and tag.
 */
namespace Luck.Server.DTO
{
    public class ClientDownloadUrlDto
    {
        public int ID { get; set; }
        public string AgentAccount { get; set; }
        public string AgentTag { get; set; }
        public string ClientDownloadUrl { get; set; }
        /// <summary>
        /// StrnodeDic is raw text, and any structure in it must be parsed by the reader.
        /// </summary>
        public string StrnodeDic { get; set; }
        public string PosCashierUpdateUrl { get; set; }
    }
}
