/*
 * Records one value-added service opened for a store: a string ID, service ID and name, store,
 * shop and shop log, agent, creation and pass dates and a permanence flag.
 */
namespace Luck.Server.DTO
{
    public class WelrelixValueServiceLog
    {
        public string Id { get; set; }
      
        public int ServiceId { get; set; }

        /// <summary>
        /// PassDate and CreateTime are long timestamps rather than DateTime, and IsPermanent is a
        /// byte flag.
        /// </summary>
        public long PassDate { get; set; }

        public string ServiceName { get; set; }

        public int CompId { get; set; }

        public long CreateTime { get; set; }

        public byte IsPermanent { get; set; }

        public string AgentId { get; set; }

        public string ShopID { get; set; }

        public string ShopLogId { get; set; }
    }
}
