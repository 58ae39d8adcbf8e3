/*
 * A short point-log row: card name, bill code, creation time, change and change info.
 */
namespace Luck.Garvetra.DTO
{
    public class MpMemPointLogDto
    {
        public string CardName { get; set; }
        public string BillCode { get; set; }
        public long CreateTime { get; set; }
        public string ChangePoint { get; set; }
        public decimal ChangeInfo { get; set; }
    }
}
