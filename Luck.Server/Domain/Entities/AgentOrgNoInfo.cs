/*
 * Maps an agent, stored by both AgentID and AgentAccount, to one OrgNo and ChannelType pair per
 * row.
 */
namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 代理商机构号对应的支付通道
    /// </summary>
    public class AgentOrgNoInfo
    {
        public int Id { get; set; }
        public int AgentID { get; set; }
        public string AgentAccount { get; set; }
        public string OrgNo { get; set; }
        public string ChannelType { get; set; }
    }
}
