/*
 * One row per change to a member's point balance under a bill. It records the start, change and
 * end values, the revoke details, and copied member, level, shop and operator names. Those copied
 * fields match RedundantFieldsInfo.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_PointLog : BraneTiaEntityBase
    {
        public string BillCode { get; set; }
        public string MemID { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// Start, change and end points are decimals, so fractional points can be held.
        /// </summary>
        public decimal StartPoint { get; set; }
        public decimal ChangePoint { get; set; }
        public decimal EndPoint { get; set; }
        public byte PointType { get; set; }
        public string ChangeInfo { get; set; }
        public long CreateTime { get; set; }
        public byte RevokeState { get; set; }
        public string RevokeMaserID { get; set; }
        public long RevokeTime { get; set; }
        public string RevokeRemark { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
        public string LevelID { get; set; }
        public string LevelName { get; set; }
        /// <summary>
        /// MemCreateTime, like CreateTime and RevokeTime, is a long, not a DateTime.
        /// </summary>
        public long MemCreateTime { get; set; }
        public string MemShopID { get; set; }
        public string MemShopName { get; set; }
        public string ShopName { get; set; }
        public string MasterName { get; set; }

    }
}
