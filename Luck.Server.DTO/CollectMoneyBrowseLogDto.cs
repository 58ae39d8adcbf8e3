/*
 * Summarizes a store for browsing: identity, image, system and version types, agent tag, state,
 * end time and the database server it is on.
 */
namespace Luck.Server.DTO
{
    public  class CollectMoneyBrowseLogDto
    {
        public int CompID { get; set; }
        public string CompCode { get; set; }
        public string CompImage { get; set; }
        public string CompName { get; set; }
        public int SystemType { get; set; }
        public int VersionType { get; set; }
        public string AgentTag { get; set; }
        public int State { get; set; }
        /// <summary>
        /// EndTime is a long rather than DateTime, so it holds a numeric timestamp whose unit is
        /// set by whoever fills it.
        /// </summary>
        public long EndTime { get; set; }
        public int DBServerID { get; set; }
    }
}
