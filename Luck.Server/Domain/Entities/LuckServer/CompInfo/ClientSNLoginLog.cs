/*
 * Records a client serial number logging in, with its company code, shop id, numeric company id
 * and creation time.
 */
namespace Luck.Server.Domain.Entities.LuckServer.CompInfo
{
    public class ClientSNLoginLog
    {
        public string id { get; set; }

        public string clientSn { get; set; }

        public long createTime { get; set; }

        public string compCode { get; set; }

        public string shopId { get; set; }
		
        public int compId { get; set; }
    }
}
