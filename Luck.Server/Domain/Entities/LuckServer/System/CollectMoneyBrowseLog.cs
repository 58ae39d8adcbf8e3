/*
 * Logs one view: an OpenID seen under a CompID, with its id and creation time.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities.LuckServer.System
{
    public class CollectMoneyBrowseLog
    {
        public int ID { get; set; }
        public int CompID { get; set; }
        public string OpenID { get; set; }
        public long CreateTime { get; set; }
    }
}
