/*
 * Log search filter. The times are plain strings, so whatever parses them sets their format, and
 * ActionType defaults to 0.
 */
namespace Luck.Garvetra.DTO
{
    public class LogsSearchDto
    {
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Area { get; set; }
        public int ActionType { get; set; }
        public string IpAddress { get; set; }
        public string ShopId { get; set; }
        public string UserId { get; set; }
    }
}
