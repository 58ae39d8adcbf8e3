/*
 * Carries one notice id, an int where most DTOs here use string ids.
 */
namespace Luck.Garvetra.DTO
{
    public class HaveReadNoticeOutputDto
    {
        public int NoticeID { get; set; }
    }
}
