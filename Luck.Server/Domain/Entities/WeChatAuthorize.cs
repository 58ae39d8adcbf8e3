/*
 * Stores authorization info with its type, expiry and add time as strings, under an int ID and
 * CompID.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class WeChatAuthorize : EntityBase
    {
        public int ID { get; set; }

        public string AuthorizeInfo { get; set; }

        public string InfoType { get; set; }

        public string ExpirexIn { get; set; }

        public string AddTime { get; set; }

        public int CompID { get; set; }
    }
}
