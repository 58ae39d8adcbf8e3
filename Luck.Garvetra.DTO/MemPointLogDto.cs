/*
 * One point-change log row: card name, bill code, creation time, the change with the balance
 * before and after it, a description, and an integer point type.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员积分记录
    /// </summary>
    public class MemPointLogDto
    {
        public string CardName { get; set; }
        public string BillCode { get; set; }
        public long CreateTime { get; set; }
        public decimal ChangePoint { get; set; }
        public decimal StartPoint { get; set; }
        public decimal EndPoint { get; set; }
        public string ChangeInfo { get; set; }
        public int PointType { get; set; }
    }
}
