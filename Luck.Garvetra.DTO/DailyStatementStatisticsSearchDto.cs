/*
 * Holds the four string filters of a daily statement statistics search: _SD, _ED, shopId and
 * userId.
 */
namespace Luck.Garvetra.DTO
{
    public class DailyStatementStatisticsSearchDto
    {
        public string _SD { get; set; } 
        public string _ED { get; set; } 
        public string shopId { get; set; } 
        public string userId { get; set; } 
    }
}
